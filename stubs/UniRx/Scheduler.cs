// Stand-in for UniRx's UniRx.IScheduler and UniRx.Scheduler: the main-thread scheduler, here a
// virtual-time scheduler that follows the engine's clock.
using System;
using System.Reactive.Concurrency;
using RxScheduler = System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
    }

    public static class Scheduler
    {
        // Follows Time.time; the default scheduler of Timer, Delay, Throttle and ThrottleFirst.
        public static IScheduler MainThread
        {
            get { return MainThreadDispatcher.MainThread; }
        }

        // No time scale here: the same scheduler as MainThread.
        public static IScheduler MainThreadIgnoreTimeScale
        {
            get { return MainThreadDispatcher.MainThread; }
        }

        // The scheduler is MainThread, which is System.Reactive's as well.
        internal static RxScheduler ToRx(IScheduler scheduler)
        {
            return (RxScheduler)scheduler;
        }
    }

    // A System.Reactive scheduler over a HistoricalScheduler that the dispatcher advances to the
    // engine's clock each frame. Outside that advance, Now is the engine's time of this frame, so
    // a due time counts from the moment of the call.
    internal sealed class EngineScheduler : IScheduler, RxScheduler
    {
        private static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        private readonly Func<float> engineTime;
        private HistoricalScheduler clock;
        private bool advancing;

        internal EngineScheduler(Func<float> engineTime)
        {
            this.engineTime = engineTime;
            Reset();
        }

        public DateTimeOffset Now
        {
            get { return advancing ? clock.Clock : EngineNow(); }
        }

        // Forgets every pending action and restarts from the engine's time.
        internal void Reset()
        {
            clock = new HistoricalScheduler(EngineNow());
            advancing = false;
        }

        // Runs, in time order, every action due up to the engine's time.
        internal void Advance()
        {
            DateTimeOffset target = EngineNow();
            if (target <= clock.Clock)
            {
                return;
            }
            advancing = true;
            try
            {
                clock.AdvanceTo(target);
            }
            finally
            {
                advancing = false;
            }
        }

        public IDisposable Schedule<TState>(TState state, Func<RxScheduler, TState, IDisposable> action)
        {
            return clock.ScheduleAbsolute(state, Now, OnThis(action));
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            return clock.ScheduleAbsolute(state, Now + dueTime, OnThis(action));
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxScheduler, TState, IDisposable> action)
        {
            return clock.ScheduleAbsolute(state, dueTime, OnThis(action));
        }

        // The action is given this scheduler, not the clock, so that what it schedules in turn
        // goes through this one too.
        private Func<RxScheduler, TState, IDisposable> OnThis<TState>(Func<RxScheduler, TState, IDisposable> action)
        {
            return (_, state) => action(this, state);
        }

        // Engine seconds, rounded to 0.1 ms so that float drift does not move a due time to the
        // next frame.
        private DateTimeOffset EngineNow()
        {
            return Origin + TimeSpan.FromTicks((long)Math.Round(engineTime() * 10000.0) * 1000);
        }
    }
}

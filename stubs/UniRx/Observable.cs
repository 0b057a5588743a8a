// Stand-in for UniRx's UniRx.Observable, its factories: Timer and NextFrame on the engine's clock
// and frames.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static partial class Observable
    {
        // Fires 0 once dueTime has passed on Scheduler.MainThread, then completes.
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, Scheduler.ToRx(Scheduler.MainThread));
        }

        // Fires 0 after dueTime, then 1, 2, ... every period.
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, period, Scheduler.ToRx(scheduler));
        }

        // Fires Unit on the first frame after the one it is subscribed in, then completes.
        public static IObservable<Unit> NextFrame()
        {
            return Rx.Create<Unit>(observer =>
            {
                int frame = Time.frameCount;
                bool done = false;
                MainThreadDispatcher.EveryFrame(() =>
                {
                    if (done)
                    {
                        return false;
                    }
                    if (Time.frameCount <= frame)
                    {
                        return true;
                    }
                    done = true;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return false;
                });
                return RxDisposable.Create(() => done = true);
            });
        }
    }
}

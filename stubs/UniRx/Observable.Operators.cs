// Stand-in for UniRx's UniRx.Observable, its operators. Time operators run on
// Scheduler.MainThread, the engine's clock, unless told otherwise.
using System;
using Rx = System.Reactive.Linq.Observable;
using RxCompositeDisposable = System.Reactive.Disposables.CompositeDisposable;
using RxSchedulerExtensions = System.Reactive.Concurrency.Scheduler;
using RxSerialDisposable = System.Reactive.Disposables.SerialDisposable;
using RxSubscribe = System.ObservableExtensions;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Rx.Skip(source, count);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.TakeWhile(source, predicate);
        }

        public static IObservable<T> Merge<T>(this IObservable<T> source, params IObservable<T>[] seconds)
        {
            IObservable<T>[] all = new IObservable<T>[seconds.Length + 1];
            all[0] = source;
            seconds.CopyTo(all, 1);
            return Rx.Merge(all);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value)
        {
            return Rx.StartWith(source, new T[] { value });
        }

        // One subscription to the source, shared while anyone subscribes.
        public static IObservable<T> Share<T>(this IObservable<T> source)
        {
            return Rx.RefCount(Rx.Publish(source));
        }

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            return new ConnectableObservable<T>(Rx.Publish(source));
        }

        // The connectable is Publish's, which is System.Reactive's as well.
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            // A connectable not made by this Publish fails the cast with InvalidCastException,
            // whereas UniRx's RefCount takes any IConnectableObservable.
            return Rx.RefCount((System.Reactive.Subjects.IConnectableObservable<T>)source);
        }

        // Each value with the one before it; the first value only starts the pairs.
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source)
        {
            return Rx.Create<Pair<T>>(observer =>
            {
                bool hasPrevious = false;
                T previous = default(T);
                return RxSubscribe.Subscribe(source, x =>
                {
                    if (!hasPrevious)
                    {
                        hasPrevious = true;
                        previous = x;
                        return;
                    }
                    Pair<T> pair = new Pair<T>(previous, x);
                    previous = x;
                    observer.OnNext(pair);
                }, observer.OnError, observer.OnCompleted);
            });
        }

        // A value once dueTime has passed without another one after it.
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Throttle(source, dueTime, Scheduler.ToRx(Scheduler.MainThread));
        }

        // A value, then nothing until dueTime has passed since it.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            System.Reactive.Concurrency.IScheduler scheduler = Scheduler.ToRx(Scheduler.MainThread);
            return Rx.Create<T>(observer =>
            {
                bool open = true;
                RxSerialDisposable gate = new RxSerialDisposable();
                IDisposable subscription = RxSubscribe.Subscribe(source, x =>
                {
                    if (!open)
                    {
                        return;
                    }
                    open = false;
                    gate.Disposable = RxSchedulerExtensions.Schedule(scheduler, dueTime, () => open = true);
                    observer.OnNext(x);
                }, observer.OnError, observer.OnCompleted);
                return new RxCompositeDisposable(subscription, gate);
            });
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, Scheduler.ToRx(Scheduler.MainThread));
        }

        // Subscribes again each time the source completes, unless it completed without a value
        // since the last time.
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source)
        {
            IObservable<RepeatItem<T>> round = Rx.Defer(() =>
            {
                bool hadValue = false;
                IObservable<RepeatItem<T>> values = Rx.Select(source, x =>
                {
                    hadValue = true;
                    return new RepeatItem<T>(x, false, true);
                });
                IObservable<RepeatItem<T>> end = Rx.Defer(() => Rx.Return(new RepeatItem<T>(default(T), true, hadValue)));
                return Rx.Concat(values, end);
            });
            IObservable<RepeatItem<T>> rounds = Rx.TakeWhile(Rx.Repeat(round), x => !x.IsEnd || x.HadValue);
            return Rx.Select(Rx.Where(rounds, x => !x.IsEnd), x => x.Value);
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            return new ReadOnlyReactiveProperty<T>(source);
        }

        private struct RepeatItem<T>
        {
            internal readonly T Value;
            internal readonly bool IsEnd;
            internal readonly bool HadValue;

            internal RepeatItem(T value, bool isEnd, bool hadValue)
            {
                Value = value;
                IsEnd = isEnd;
                HadValue = hadValue;
            }
        }
    }
}

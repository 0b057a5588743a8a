// Stand-in for UniRx's UniRx.ObserveExtensions: ObserveEveryValueChanged, polled once a frame.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        // Gives the selected value at once, then each frame it differs from the last one given.
        // Completes when the source is a UnityEngine.Object that has been destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return Rx.Create<TProperty>(observer =>
            {
                UnityEngine.Object unityObject = source as UnityEngine.Object;
                bool isUnityObject = !ReferenceEquals(unityObject, null);
                TProperty current = propertySelector(source);
                observer.OnNext(current);

                IEqualityComparer<TProperty> comparer = EqualityComparer<TProperty>.Default;
                bool disposed = false;
                MainThreadDispatcher.EveryFrame(() =>
                {
                    if (disposed)
                    {
                        return false;
                    }
                    if (isUnityObject && unityObject == null)
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    TProperty next = propertySelector(source);
                    if (!comparer.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }
                    return !disposed;
                });
                return RxDisposable.Create(() => disposed = true);
            });
        }
    }
}

// Stand-in for UniRx's UniRx.ObservableExtensions: Subscribe with an onNext delegate. As in UniRx,
// an error is thrown, there being no onError handler.
using System;
using RxSubscribe = System.ObservableExtensions;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return RxSubscribe.Subscribe(source, onNext);
        }
    }
}

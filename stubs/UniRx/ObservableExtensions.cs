// Stand-in for UniRx's UniRx.ObservableExtensions: Subscribe with delegates. As in UniRx, an
// error with no onError handler is thrown.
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

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return RxSubscribe.Subscribe(source, onNext, onError);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return RxSubscribe.Subscribe(source, onNext, onCompleted);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return RxSubscribe.Subscribe(source, onNext, onError, onCompleted);
        }
    }
}

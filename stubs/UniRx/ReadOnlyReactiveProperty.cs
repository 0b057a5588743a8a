// Stand-in for UniRx's UniRx.ReadOnlyReactiveProperty<T>: the latest distinct value of a source,
// given to each new subscriber once there is one. Dispose ends its subscription to the source.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using RxSubscribe = System.ObservableExtensions;

namespace UniRx
{
    public class ReadOnlyReactiveProperty<T> : IObservable<T>, IDisposable
    {
        private readonly Subject<T> subject = new Subject<T>();
        private readonly IDisposable subscription;
        private T value;
        private bool hasValue;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            subscription = RxSubscribe.Subscribe(source, OnSourceNext, subject.OnError, subject.OnCompleted);
        }

        public void Dispose()
        {
            subscription.Dispose();
        }

        // default(T) until the source gives a value.
        public T Value
        {
            get { return value; }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (hasValue)
            {
                observer.OnNext(value);
            }
            return subject.Subscribe(observer);
        }

        private void OnSourceNext(T next)
        {
            if (hasValue && EqualityComparer<T>.Default.Equals(value, next))
            {
                return;
            }
            value = next;
            hasValue = true;
            subject.OnNext(next);
        }
    }
}

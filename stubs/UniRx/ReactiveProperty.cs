// Stand-in for UniRx's UniRx.ReactiveProperty<T>, IntReactiveProperty and StringReactiveProperty:
// a value that gives its current value to each new subscriber, then every new distinct value.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        private T value;
        [NonSerialized]
        private Subject<T> subject;
        [NonSerialized]
        private bool isDisposed;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                if (subject != null)
                {
                    subject.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed)
            {
                observer.OnCompleted();
                return RxDisposable.Empty;
            }
            observer.OnNext(value);
            if (subject == null)
            {
                subject = new Subject<T>();
            }
            return subject.Subscribe(observer);
        }

        // Completes every subscriber.
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            if (subject != null)
            {
                subject.OnCompleted();
            }
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty()
        {
        }

        public IntReactiveProperty(int initialValue)
            : base(initialValue)
        {
        }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty()
        {
        }

        public StringReactiveProperty(string initialValue)
            : base(initialValue)
        {
        }
    }
}

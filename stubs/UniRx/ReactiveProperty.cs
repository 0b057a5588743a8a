// Stand-in for UniRx's UniRx.ReactiveProperty<T>, IntReactiveProperty and StringReactiveProperty:
// a value that gives its current value to each new subscriber, then every new distinct value.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// UniRx's ReactiveProperty also has a parameterless constructor and is IDisposable, and its
    /// Dispose completes the subscribers; this stub has neither.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T value;
        [NonSerialized]
        private Subject<T> subject;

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
            observer.OnNext(value);
            if (subject == null)
            {
                subject = new Subject<T>();
            }
            return subject.Subscribe(observer);
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int initialValue)
            : base(initialValue)
        {
        }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty(string initialValue)
            : base(initialValue)
        {
        }
    }
}

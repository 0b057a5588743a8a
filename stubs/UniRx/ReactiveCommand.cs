// Stand-in for UniRx's UniRx.ReactiveCommand<T>: each Execute(parameter) goes to the subscribers.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public class ReactiveCommand<T> : IObservable<T>
    {
        private readonly Subject<T> subject = new Subject<T>();

        // Always executable here; true when executed.
        public bool Execute(T parameter)
        {
            subject.OnNext(parameter);
            return true;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }
    }
}

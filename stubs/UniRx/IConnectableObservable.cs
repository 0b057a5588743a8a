// Stand-in for UniRx's UniRx.IConnectableObservable<T>: what Publish gives, subscribed to its
// source only once connected.
using System;

namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    // Wraps a System.Reactive connectable so that it is one of UniRx as well.
    internal sealed class ConnectableObservable<T> : IConnectableObservable<T>, System.Reactive.Subjects.IConnectableObservable<T>
    {
        private readonly System.Reactive.Subjects.IConnectableObservable<T> inner;

        internal ConnectableObservable(System.Reactive.Subjects.IConnectableObservable<T> inner)
        {
            this.inner = inner;
        }

        public IDisposable Connect()
        {
            return inner.Connect();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }
    }
}

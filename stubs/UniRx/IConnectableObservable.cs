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
        private readonly IObservable<T> source;
        private readonly Func<IDisposable> connect;

        internal ConnectableObservable(IObservable<T> source, Func<IDisposable> connect)
        {
            this.source = source;
            this.connect = connect;
        }

        public IDisposable Connect()
        {
            return connect();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return source.Subscribe(observer);
        }
    }
}

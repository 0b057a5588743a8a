// Stand-in for UniRx's UniRx.CompositeDisposable: a group of subscriptions disposed together.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool isDisposed;

        // Once disposed, whatever is added is disposed at once.
        public void Add(IDisposable item)
        {
            if (isDisposed)
            {
                item.Dispose();
                return;
            }
            items.Add(item);
        }

        // Disposes every item and empties the group, which stays usable.
        public void Clear()
        {
            IDisposable[] old = items.ToArray();
            items.Clear();
            foreach (IDisposable item in old)
            {
                item.Dispose();
            }
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            Clear();
        }
    }
}

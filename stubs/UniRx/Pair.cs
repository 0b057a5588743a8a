// Stand-in for UniRx's UniRx.Pair<T>: two neighbouring values of a sequence, made by Pairwise.
using System;

namespace UniRx
{
    [Serializable]
    public struct Pair<T>
    {
        private readonly T previous;
        private readonly T current;

        public Pair(T previous, T current)
        {
            this.previous = previous;
            this.current = current;
        }

        public T Previous
        {
            get { return previous; }
        }

        public T Current
        {
            get { return current; }
        }
    }
}

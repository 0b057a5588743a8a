// Stand-in for UniRx's UniRx.Unit: the one value of a notification that carries no data.
using System;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static Unit Default
        {
            get { return default(Unit); }
        }
    }
}

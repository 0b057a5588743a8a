// Stand-in for Photon PUN 1's ExitGames.Client.Photon.Hashtable (a dictionary whose missing keys
// read null) and its Extensions.Merge.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public partial class Hashtable : Dictionary<object, object>
    {
        /// <summary>
        /// Reads null for a missing key; a set adds or overwrites.
        /// </summary>
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}

public static partial class Extensions
{
    /// <summary>
    /// Copies every entry of addHash into target, overwriting the keys they share.
    /// </summary>
    public static void Merge(this IDictionary target, IDictionary addHash)
    {
        if (addHash == null || target == null || target.Equals(addHash))
        {
            return;
        }
        foreach (object key in addHash.Keys)
        {
            target[key] = addHash[key];
        }
    }
}

// Stand-in for the SerializableDictionary<TKey, TValue> library class: a Dictionary that Unity
// could serialise (in Unity through lists of keys and values); here a plain Dictionary.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}

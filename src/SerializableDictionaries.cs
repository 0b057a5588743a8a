/*
 * Concrete subclasses of the generic SerializableDictionary, marked serializable so they can be
 * stored as inspector fields.
 */
using UnityEngine;

[System.Serializable]
public class MyDictionary1 : SerializableDictionary<string, int>
{
}

[System.Serializable]
public class AudioclipsDictionary : SerializableDictionary<int, AudioClip>
{
}

[System.Serializable]
public class EffectsDictionary : SerializableDictionary<int, GameObject>
{
}

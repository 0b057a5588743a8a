// Stand-in for the game's backend client (ApiManager): SendRequest answers from the arguments it
// is sent, in JSON deserialised into the asked type, and gives a promise of the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class ApiManager
{
    /// <summary>
    /// Stand-in only: the host sets it false to make the backend unreachable.
    /// </summary>
    public static bool online = true;

    static ApiManager()
    {
        Engine.onReset += () => online = true;
    }

    /// <summary>
    /// Sends the request (the game sends only gameEnd) and gives its answer as T: one reward per
    /// argument, its name as label, its number as value. An unreachable backend rejects the
    /// promise.
    /// </summary>
    public static Promise<T> SendRequest<T>(Enum request, Dictionary<string, string> args)
    {
        if (!online)
        {
            return Promise<T>.Rejected(new Exception("backend unreachable"));
        }
        string json = JsonSerializer.Serialize(args.Select(x => new Dictionary<string, object>
        {
            { "label", x.Key },
            { "value", int.Parse(x.Value) }
        }));
        Debug.Log("ApiManager: " + request + " answered " + json);
        return Promise<T>.Resolved(JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }));
    }

    /// <summary>
    /// An answer, resolved with a value or rejected with an exception.
    /// </summary>
    public class Promise<T>
    {
        private T _value;
        private Exception _error;

        internal static Promise<T> Resolved(T value)
        {
            return new Promise<T> { _value = value };
        }

        internal static Promise<T> Rejected(Exception error)
        {
            return new Promise<T> { _error = error };
        }

        public Promise<T> Then(Action<T> onResolved)
        {
            if (_error == null)
            {
                onResolved(_value);
            }
            return this;
        }

        public Promise<T> Catch(Action<Exception> onRejected)
        {
            if (_error != null)
            {
                onRejected(_error);
            }
            return this;
        }
    }
}

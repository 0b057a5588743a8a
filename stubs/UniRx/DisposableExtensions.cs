// Stand-in for UniRx's UniRx.DisposableExtensions: AddTo, tying a subscription to a
// CompositeDisposable or to the life of a Component's GameObject.
using System;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container)
            where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component)
            where T : IDisposable
        {
            GameObject gameObject = component.gameObject;
            DisposeOnDestroy trigger = gameObject.GetComponent<DisposeOnDestroy>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<DisposeOnDestroy>();
            }
            trigger.Add(disposable);
            return disposable;
        }
    }

    // The hidden component AddTo(Component) puts on a GameObject: its OnDestroy disposes what was
    // added. On an object not yet awoken (inactive: no OnDestroy if destroyed so), each frame
    // checks whether it has been destroyed until it awakes.
    internal sealed class DisposeOnDestroy : MonoBehaviour
    {
        [NonSerialized]
        private CompositeDisposable disposables;
        [NonSerialized]
        private bool watched;

        internal void Add(IDisposable disposable)
        {
            if (disposables == null)
            {
                disposables = new CompositeDisposable();
            }
            disposables.Add(disposable);
            if (!awoken && !watched)
            {
                watched = true;
                MainThreadDispatcher.EveryFrame(Watch);
            }
        }

        private bool Watch()
        {
            if (this == null)
            {
                OnDestroy();
                return false;
            }
            return !awoken;
        }

        private void OnDestroy()
        {
            if (disposables != null)
            {
                disposables.Dispose();
            }
        }
    }
}

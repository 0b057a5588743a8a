// Stand-in for the game's ad service (PropHunt.Advertisement.AdManager): logs each ad shown and
// calls back.
using System;
using UnityEngine;

namespace PropHunt.Advertisement
{
    public static class AdManager
    {
        /// <summary>
        /// Stand-in only: the ads shown since the engine's reset.
        /// </summary>
        public static int shown;

        static AdManager()
        {
            Engine.onReset += () => shown = 0;
        }

        /// <summary>
        /// Shows the round-end ad, then calls back when given a callback.
        /// </summary>
        public static void RoundEnd(Action callback)
        {
            shown++;
            Debug.Log("Ad shown: round end");
            callback?.Invoke();
        }
    }
}

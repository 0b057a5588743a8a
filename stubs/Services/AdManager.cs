// Stand-in for the game's ad service (PropHunt.Advertisement.AdManager): counts and logs each ad
// shown.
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
        /// Shows the round-end ad. The game gives no callback, so none is called.
        /// </summary>
        public static void RoundEnd(Action callback)
        {
            shown++;
            Debug.Log("Ad shown: round end");
        }
    }
}

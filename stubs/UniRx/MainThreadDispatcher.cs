// Stand-in for UniRx's UniRx.MainThreadDispatcher: drives the main-thread scheduler and the
// per-frame work (NextFrame, ObserveEveryValueChanged) from the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal static class MainThreadDispatcher
    {
        internal static readonly EngineScheduler MainThread;

        // Each returns false once it is done; it is then dropped.
        private static List<Func<bool>> frameWork = new List<Func<bool>>();

        static MainThreadDispatcher()
        {
            MainThread = new EngineScheduler(() => Time.time);
            Engine.onUpdate += OnUpdate;
            Engine.onReset += OnReset;
        }

        // Runs `tick` on every later frame while it returns true.
        internal static void EveryFrame(Func<bool> tick)
        {
            frameWork.Add(tick);
        }

        private static void OnUpdate()
        {
            MainThread.Advance();

            // Work added while this runs waits for the next frame.
            List<Func<bool>> current = frameWork;
            frameWork = new List<Func<bool>>();
            List<Func<bool>> kept = new List<Func<bool>>();
            foreach (Func<bool> tick in current)
            {
                if (tick())
                {
                    kept.Add(tick);
                }
            }
            kept.AddRange(frameWork);
            frameWork = kept;
        }

        private static void OnReset()
        {
            frameWork.Clear();
            MainThread.Reset();
        }
    }
}

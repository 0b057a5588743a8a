// Stand-in for the game's analytics service (PropHunt.Analytics.Metrica): keeps and logs each
// reported event with its values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PropHunt.Analytics
{
    public static class Metrica
    {
        public enum PlayerCondition
        {
            healthy,
            dead,
            damaged
        }

        /// <summary>
        /// A reported event: its name and its values by name.
        /// </summary>
        public class Event
        {
            public string name;
            public Dictionary<string, object> values;

            public override string ToString()
            {
                return name + "(" + string.Join(", ", values.Select(x => x.Key + "=" + x.Value)) + ")";
            }
        }

        /// <summary>
        /// Stand-in only: the events reported since the engine's reset, in order.
        /// </summary>
        public static readonly List<Event> events = new List<Event>();

        static Metrica()
        {
            Engine.onReset += () => events.Clear();
        }

        public static void StartWaitingTimer()
        {
            Report("StartWaitingTimer");
        }

        public static void RoomMatchStart(int players)
        {
            Report("RoomMatchStart", ("players", players));
        }

        public static void MatchStart(Enum team, bool firstRound, int players)
        {
            Report("MatchStart", ("team", team), ("firstRound", firstRound), ("players", players));
        }

        public static void RoomMatchEnd(Enum winner, float seconds)
        {
            Report("RoomMatchEnd", ("winner", winner), ("seconds", seconds));
        }

        public static void MatchEnd(Enum team, bool win, PlayerCondition condition)
        {
            Report("MatchEnd", ("team", team), ("win", win), ("condition", condition));
        }

        public static void RoomMartchRestart()
        {
            Report("RoomMatchRestart");
        }

        private static void Report(string name, params (string key, object value)[] values)
        {
            var e = new Event { name = name, values = values.ToDictionary(x => x.key, x => x.value) };
            events.Add(e);
            Debug.Log("Metrica: " + e);
        }
    }
}

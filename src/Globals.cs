using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's settings, read from settings.json shipped with the game.
/// </summary>
public static class Globals
{
    public static GameConfig gameConfig;
    public static Dictionary<int, PriceConfig> priceConfig;

    static Globals()
    {
        RefreshConfig(1);
    }

    /// <summary>
    /// Reads the settings again, trying up to attempts times; a failed read keeps the old ones.
    /// </summary>
    public static void RefreshConfig(int attempts)
    {
        for (var i = 0; i < attempts; i++)
        {
            try
            {
                using (var stream = typeof(Globals).Assembly.GetManifestResourceStream("settings.json"))
                {
                    var settings = JsonSerializer.Deserialize<Settings>(stream, new JsonSerializerOptions { IncludeFields = true });
                    gameConfig = settings.gameConfig;
                    priceConfig = settings.priceConfig;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Settings not read: " + e.Message);
            }
        }
    }

    private class Settings
    {
        public GameConfig gameConfig;
        public Dictionary<int, PriceConfig> priceConfig;
    }

    public class GameConfig
    {
        public int lobbyTime;
        public int startDelay;
        public int matchTime;
        public int matchResults;
        public int personalResults;
        public int minGamePlayers;
        public List<Dictionary<string, int>> levels;

        /// <summary>
        /// The room properties of the level with that build index ("GamePerRounds" among them);
        /// empty for an unknown level.
        /// </summary>
        public ExitGames.Client.Photon.Hashtable RoomProps(int sceneIndex)
        {
            var props = new ExitGames.Client.Photon.Hashtable();
            var level = levels.FirstOrDefault(x => x["scene"] == sceneIndex);
            if (level != null)
            {
                foreach (var pair in level.Where(x => x.Key != "scene"))
                {
                    props[pair.Key] = pair.Value;
                }
            }
            return props;
        }
    }

    public class PriceConfig
    {
        public int price;
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across the room's scene loads: whether this is the client's first round, and which of the
/// game's levels it has played.
/// </summary>
public class RoomsManager : MonoBehaviour
{
    private static RoomsManager _instance;

    public bool isFirstRound = true;

    /// <summary>
    /// Played levels, the last played at the end.
    /// </summary>
    private readonly List<string> _played = new List<string>();

    public static RoomsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RoomsManager>();
                if (_instance == null)
                {
                    var go = new GameObject("RoomsManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<RoomsManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Marks the level (scene name) as played.
    /// </summary>
    public void HasPlayedLevel(string level)
    {
        _played.Remove(level);
        _played.Add(level);
    }

    /// <summary>
    /// The game's levels (scene names of the configured build indices): those not yet played
    /// first, in config order, then the played ones, the longest ago first.
    /// </summary>
    public List<string> GetOrderedLevels()
    {
        var levels = Globals.gameConfig.levels
                            .Select(x => Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(x["scene"])))
                            .Where(x => !string.IsNullOrEmpty(x))
                            .ToList();

        return levels.Where(x => !_played.Contains(x))
                     .Concat(_played.Where(levels.Contains))
                     .ToList();
    }
}

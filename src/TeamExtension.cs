using UnityEngine;
using ExitGames.Client.Photon;

public static class TeamExtension
    {
        /// <summary>
        /// ToHashtable and ToTeam must use this same key.
        /// </summary>
        public static readonly string PARAM_TEAM = "team";

        /// <summary>
        /// Default names of the teams
        /// </summary>
        public static string name(this Team team)
        {
            // Any Team value not listed here reaches the throw below.
            switch (team)
            {
                case Team.Delta:
                    return GameData.Instance.Team1Name;
                case Team.Recon:
                    return GameData.Instance.Team2Name;
                case Team.None:
                case Team.All:
                    return bl_GameTexts.NoOneWonName;
            }

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Convert to a hashtable to save it as custom room or player property 
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public static Hashtable ToHashtable(this Team team)
        {
            Hashtable h = new Hashtable();
            // The team is stored as an int and not as the enum.
            h.Add(PARAM_TEAM, (int)team);
            return h;
        }

        /// <summary>
        /// Convert an object to a Team 
        /// </summary>
        /// <returns></returns>
        public static Team ToTeam(this object data)
        {
            // Data must be a Hashtable holding a boxed int under PARAM_TEAM. A null value, a
            // missing key, or a byte or long value throws.
            Hashtable h = data as Hashtable;
            return (Team)(int)h[PARAM_TEAM];
        }
    }

using System;
using System.Linq;
using PropHunt.GameStages;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace PropHunt
{
    /// <summary>
    /// The room's screens: menu, lobby with its status, the final text, results and rewards.
    /// </summary>
    public class GameUI : MonoBehaviour
    {
        public GameObject MenuUI;
        public GameObject LobbyUI;
        public Text LobbyStatusText;
        public GameObject FinalUI;
        public Text FinalText;
        public GameObject ResultsUI;
        public Text RewardsText;

        private static GameUI _instance;
        private IDisposable _lobbyStatus;

        public static GameUI Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<GameUI>();
                }
                return _instance;
            }
        }

        public void ShowMenu(bool show)
        {
            MenuUI.SetActive(show);
            if (!show)
            {
                LobbyUI.SetActive(false);
                _lobbyStatus?.Dispose();
            }
        }

        /// <summary>
        /// Shows the lobby; its status text follows the lobby stage's status.
        /// </summary>
        public void ShowLobby()
        {
            MenuUI.SetActive(true);
            LobbyUI.SetActive(true);
            _lobbyStatus?.Dispose();
            var lobby = FindObjectOfType<LobbyGameStage>();
            if (lobby != null)
            {
                _lobbyStatus = lobby.uiStatus.Subscribe(x => LobbyStatusText.text = x).AddTo(this);
            }
        }

        /// <summary>
        /// The round's end: the winner's team name, or no winner when the round restarts.
        /// </summary>
        public void SetFinalText(RoundStyle style, Team winner, bool restart)
        {
            FinalUI.SetActive(true);
            FinalText.text = restart ? GameTexts.ROUND_RESTART : string.Format(GameTexts.TEAM_WON, winner.name());
        }

        public void ShowResults()
        {
            ResultsUI.SetActive(true);
        }

        public void SetRewards(Reward[] rewards)
        {
            RewardsText.text = string.Join("\n", rewards.Select(x => x.label + " " + (x.increase ? "+" : "") + x.value));
        }
    }
}

/*
 * Singleton that drives a round through the stage sequence Start, Lobby, Spawn, Hiding, Gameplay,
 * Results and Restart, with one child GameStage per type. On the master client, setting
 * currentStage stamps that stage with the current Photon time, publishes it in the room
 * properties, runs it and broadcasts its parameters as a cached room event. Other clients receive
 * that event, copy the timing, stop their running stage and set currentStage, which runs the same
 * stage locally. Stages report back through the shared onCompleteStage command, and only the
 * master picks the next stage. Leaving the room tears everything down through OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PropHunt.GameStages;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;
using OneLine;

namespace PropHunt.GameStages
{
    public class GameStageController : bl_PhotonHelper, IPunObservable
    { 
        protected static GameStageController _instance;

        /// <summary>
        /// Count means no stage has started yet.
        /// </summary>
        internal ReactiveProperty<StageType> currentStage = new ReactiveProperty<StageType>(StageType.Count);
        protected ReactiveCommand<Tuple<StageType, ResultStage>> onCompleteStage = new ReactiveCommand<Tuple<StageType, ResultStage>>();
        /// <summary>
        /// Declared but not read by any code in this file.
        /// </summary>
        private ReactiveCommand<Tuple< byte, object, int>> filterReceiveEvent = new ReactiveCommand<Tuple<byte, object, int>>();
        protected CompositeDisposable disposable = new CompositeDisposable();

        private ReadOnlyReactiveProperty<double> photonTime;

        [Separator("type | timeStart | duration")]
        [OneLine]
        [HideLabel, SerializeField]
        private List<StageParam> stages;
        /// <summary>
        /// Set from the stage's IGetWinnerTeam on the master, or from the winning-team event on
        /// other clients, and passed to onRoundEnded when Results starts.
        /// </summary>
        private Team winnerTeam;
        
        internal Action<bool> onRoundStarted;
        internal Action<bool, Team> onRoundEnded;
        internal Action onGameEnded;
        internal Action onGameAborted;

        internal bool IsInited { get; private set; }

        public static GameStageController Instance
        {
            get
            {
                if(_instance == null)
                {
                    // When no controller is in the scene, a new one is built with a PhotonView
                    // observing it, and an error is logged.
                    _instance = FindObjectOfType<GameStageController>();
                    if(_instance == null)
                    {
                        var gameControllerObject = new GameObject();
                        _instance = gameControllerObject.AddComponent<GameStageController>();
                        var pv = gameControllerObject.AddComponent<PhotonView>();
                        pv.ObservedComponents.Add(_instance);

                        Debug.LogError("***** Something wrong! GameStageController сreated! *****");
                    }

                }
                return _instance;
            }
        }

        internal ReadOnlyReactiveProperty<double> TimeCurrentStage
        {
            get
            {
                // Returns null before the first stage, while currentStage is Count, and for stages
                // without a countdown.
                var currentStageParam = stages.Find(x => x.type == currentStage.Value);
                if (currentStageParam != null) 
                    return currentStageParam.instance.timeStage;
                else
                    return null;
            }
        }

        public static ReadOnlyReactiveProperty<double> PhotonTime { get { return Instance.photonTime; } }

        protected void Awake()
        {
            if (!Application.isPlaying)
                return;
            
            // Assigned before the stages are created so that their calls to Instance and
            // PhotonTime resolve to this object instead of building a new one.
            _instance = this;

            // Polls the master client every frame; Share lets the three subscribers below use one
            // poll.
            var masterClient = this.ObserveEveryValueChanged(_ => PhotonNetwork.masterClient)
                                   .Where(x => x != null)
                                   .Share();

            masterClient
                .Where(_ => PhotonNetwork.room != null)
                .Subscribe(x =>
                {
                    photonView.TransferOwnership(x);                    
                }).AddTo(disposable);
            
            // A client that becomes master before any stage has begun starts the round.
            masterClient
                .Where(x => x == PhotonNetwork.player && currentStage.Value == StageType.Count && PhotonNetwork.room != null)
                .Subscribe(x=> { currentStage.Value = StageType.Start; })
                .AddTo(disposable);
            
            // A client that becomes master mid-round re-checks the running stage after a 5 ms
            // delay, so a stage that is already due is completed by the new master.
            masterClient
                .Where(x => x == PhotonNetwork.player && currentStage.Value != StageType.Count && PhotonNetwork.room != null)
                .Delay(TimeSpan.FromMilliseconds(5))
                .Subscribe(_ =>
                {
                    var current = stages.Find(x => x.type == currentStage.Value);
                    if (current != null){
                        current.instance.CheckNeededComplete();
                    }
                })
                .AddTo(disposable);

            // Samples Photon time at most once per 100 ms, only after initialisation. RepeatSafe
            // resubscribes if the source completes, and TakeWhile ends the stream only once there
            // is no room and disposable has been nulled by OnDisable.
            photonTime = this
                .ObserveEveryValueChanged(_ => PhotonNetwork.time)
                .Where(_ => IsInited)
                .ThrottleFirst(TimeSpan.FromMilliseconds(100))
                .RepeatSafe()
                .TakeWhile(_ => PhotonNetwork.room != null || disposable != null)
                .ToReadOnlyReactiveProperty();

            InitStageParams();
            InitMasterBehavior();
            InitClientBehavior();

            // Fallback start: if nothing has set a stage by the next frame, the master starts at
            // Start.
            Observable.NextFrame()
                .Where(_ => currentStage.Value == StageType.Count && PhotonNetwork.room != null)
                .Subscribe(_ =>
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        currentStage.Value = StageType.Start;
                    }
                })
                .AddTo(disposable);

            // Set last so that OnReceiveEvent and photonTime ignore activity until every
            // subscription is in place.
            IsInited = true;
            PhotonNetwork.OnEventCall += OnReceiveEvent;
        }

        private void InitStageParams()
        {
            var gameConfig = Globals.gameConfig;
            // The Results stage lasts for both result screens combined.
            var resultTime =  gameConfig.matchResults + gameConfig.personalResults;

            // Start times are placeholders, stamped when each stage begins. Stage order comes from
            // the enum through Next, not from this list; lookups go by type.
            stages = new List<StageParam>
            {
                new StageParam(StageType.Start, 0, 0, MakeOf<StartGameStage>()),
                new StageParam(StageType.Lobby, 0, gameConfig.lobbyTime, MakeOf<LobbyGameStage>()),
                new StageParam(StageType.Spawn, 0, 0, MakeOf<SpawnGameStage>()),
                new StageParam(StageType.Hiding, 0, gameConfig.startDelay, MakeOf<HidingGameStage>()),
                new StageParam(StageType.Gameplay, 0, gameConfig.matchTime, MakeOf<GameplayGameStage>()),
                new StageParam(StageType.Results, 0, resultTime, MakeOf<ResultsGameStage>()),
                new StageParam(StageType.Restart, 0, 5, MakeOf<RestartGameStage>())
            };

            stages.ForEach(x =>
            {
                x.instance.Init(x.type, onCompleteStage);
                x.instance.gameObject.SetActive(false);
            });

            // Losing the room runs the full teardown once.
            this.ObserveEveryValueChanged(_ => PhotonNetwork.room)
                .Where(x => x == null && IsInited)
                .Take(1)
                .Subscribe(_ =>
                {
                    OnDisable();
                })
                .AddTo(disposable);
            
        }

        private void InitMasterBehavior()
        {
            currentStage
                .Where(x => x != StageType.Count && PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                .Subscribe(x=> {
                    InvokeRoundCallbacks(x, true);
                    var current = stages.Find(s => s.type == x);
                    // The master stamps the start time before Run and the broadcast, so its own
                    // countdown and every client's countdown share the same origin.
                    current.timeStart = PhotonNetwork.time;
                    RoomProperties.SetRoomStage(PhotonNetwork.room, (int)x);
                    current.instance.Run(current.timeStart, current.duration);

                    SendEventStage(PH_Events.NAME_CHANGE_GAME_STAGE, current);
                })
                .AddTo(disposable);

            // Only the master turns completions into transitions. A plain completion advances to
            // the next enum value, except after Results, which raises onGameEnded, and after
            // Restart, which raises onGameAborted.
            onCompleteStage
                .Where(_ => PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                .Subscribe(x =>
                {
                    switch (x.Item2) {
                        case ResultStage.Complete:
                            switch (x.Item1)
                            {
                                case StageType.Results: onGameEnded?.Invoke();break;
                                case StageType.Restart: onGameAborted?.Invoke(); break;
                                // For example, Spawn (2) completes and Hiding (3) becomes current.
                                default: currentStage.Value = x.Item1.Next(); break;
                            }
                            break;
                        case ResultStage.Results:
                            switch (x.Item1)
                            {
                                // A Results outcome from Hiding or Gameplay reads the winner from
                                // the stage, which must implement IGetWinnerTeam. It broadcasts
                                // the winner and switches to Results 600 ms later, so the winner
                                // is sent before the Results stage event.
                                case StageType.Hiding:
                                case StageType.Gameplay:
                                    var current = stages.Find(s => s.type == x.Item1);
                                    winnerTeam = (current.instance as IGetWinnerTeam).WinnerTeam;
                                    SendEventWinningTeam(winnerTeam);
                                    
                                    Observable.Timer(TimeSpan.FromMilliseconds(600)).Take(1).Subscribe(_ => {
                                        currentStage.Value = StageType.Results;
                                    }).AddTo(this);
                                    break;
                            }
                            break;
                        case ResultStage.Restart:
                            switch (x.Item1)
                            {
                                case StageType.Hiding:
                                case StageType.Gameplay:
                                    currentStage.Value = StageType.Restart;
                                    break;
                            }
                            break;
                        
                    }
                    // Flushes the events raised above immediately instead of waiting for the next
                    // send cycle.
                    PhotonNetwork.SendOutgoingCommands();
                })
                .AddTo(disposable);
        }

        private void InitClientBehavior()
        {
            // On other clients, timeStart and duration were already copied from the master's event
            // in OnReceiveEvent before currentStage changed, so Run uses the master's timing.
            currentStage
                .Where(x => x != StageType.Count && !PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                .Subscribe(x => {
                    InvokeRoundCallbacks(x, false);
                    var current = stages.Find(s => s.type == x);
                    current.instance.Run(current.timeStart, current.duration);
                })
                .AddTo(disposable);
        }

        private void InvokeRoundCallbacks(StageType stageType, bool isMaster)
        {
            switch (stageType)
            {
                // Entering Hiding marks a round start, and entering Results marks a round end.
                case StageType.Hiding: onRoundStarted?.Invoke(isMaster); break;
                case StageType.Results: onRoundEnded?.Invoke(isMaster, winnerTeam); break;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // After teardown, stages and disposable are null. OnReceiveEvent checks disposable and
            // ignores further events.
            if (stages != null)
            {
                stages.ForEach(x =>
                {
                    var instance = x.instance;
                    if (instance != null) {
                        instance.Stop();
                    }
                });
                stages.Clear();
                stages = null;
            }
            if (disposable != null)
            {
                disposable.Dispose();
                disposable = null;
            }
            PhotonNetwork.OnEventCall -= OnReceiveEvent;
            _instance = null;
        }


        public enum ResultStage
        {
            Complete,
            Results,
            Restart
        }

        public enum StageType
        {
            /// <summary>
            /// Declaration order matters: Next steps through these values in sequence.
            /// </summary>
            Start,
            Lobby,
            Spawn,
            Hiding,
            Gameplay,
            Results,
            Restart,

            /// <summary>
            /// Sentinel for no stage, also used as the modulus in Next.
            /// </summary>
            Count
        }

        [Serializable]
        public class StageParam
        {
            [OneLine.Width(80)]
            public StageType type;
            [OneLine.Width(120)]
            public double timeStart;
            [OneLine.Width(40)]
            public double duration;
            /// <summary>
            /// Null for copies decoded from network events.
            /// </summary>
            public GameStage instance;

            public StageParam(StageType type, double timeStart, double duration, GameStage instance)
            {
                this.type = type;
                this.timeStart = timeStart;
                this.duration = duration;
                this.instance = instance;
            }
        }

        private T MakeOf<T>() where T : UnityEngine.Component
        {
            // Each stage gets its own child GameObject named after its type.
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.transform.SetParent(transform);
            var result = gameObject.AddComponent<T>();

            return result;
        }

        /// <summary>
        /// Extends the running countdown by time. The start becomes now + (time - duration) +
        /// remaining, so the new remaining is time + remaining; for example duration 60, remaining
        /// 10 and time 30 give a start of now - 20 and a remaining time of 40. The current stage
        /// must have a positive duration, because timeStage is read directly.
        /// </summary>
        internal void AddTimeToRunning(double time)
        {
            if (PhotonNetwork.isMasterClient)
            {
                var current = stages.Find(x => x.type == currentStage.Value);
                var timeStageValue = current.instance.timeStage.Value;
                var timeStart = PhotonNetwork.time + (time - current.duration) + timeStageValue;
                current.timeStart = timeStart;
                current.instance.CorrectTimeStart(timeStart);

                SendEventStage(PH_Events.NAME_CORRECT_TIME, current);
            }
        }
        
        internal void SetTimeToRunning(double time)
        {
            if (PhotonNetwork.isMasterClient)
            {
                var current = stages.Find(x => x.type == currentStage.Value);
                // Sets the remaining time to exactly time; for example duration 60 and time 15
                // give a start of now - 45 and a remaining time of 15.
                var timeStart = PhotonNetwork.time + (time - current.duration);
                current.timeStart = timeStart;
                current.instance.CorrectTimeStart(timeStart);

                SendEventStage(PH_Events.NAME_CORRECT_TIME, current);
            }
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
        }

        private void SendEventStage(byte nameEvent, StageParam data)
        {
            if (PhotonNetwork.isMasterClient)
            {
                RaiseEventOptions options = new RaiseEventOptions
                {
                    CachingOption = EventCaching.RemoveFromRoomCache,
                };
                // A stage change also drops any cached time correction, so a late joiner does not
                // apply a correction from an earlier stage.
                if (nameEvent == PH_Events.NAME_CHANGE_GAME_STAGE){

                    PhotonNetwork.RaiseEvent(PH_Events.NAME_CORRECT_TIME, null, true, options);

                }
                // The empty raise with RemoveFromRoomCache clears earlier cached events with this
                // code. Re-adding with AddToRoomCacheGlobal keeps only the latest copy for late
                // joiners, and that copy stays in the room after the master leaves.
                PhotonNetwork.RaiseEvent(nameEvent, null, true, options);

                options = new RaiseEventOptions
                {
                    CachingOption = EventCaching.AddToRoomCacheGlobal,
                };
                PhotonNetwork.RaiseEvent(nameEvent, data.ToHashtable(), true, options);
            }
        }        
        
        private void SendEventWinningTeam(Team data)
        {
            if (PhotonNetwork.isMasterClient)
            {
                RaiseEventOptions options = new RaiseEventOptions
                {
                    CachingOption = EventCaching.RemoveFromRoomCache,
                };
                PhotonNetwork.RaiseEvent(PH_Events.NAME_ANNOUNCE_THE_WINNING_TEAM, null, true, options);

                options = new RaiseEventOptions
                {
                    CachingOption = EventCaching.AddToRoomCacheGlobal,
                };
                PhotonNetwork.RaiseEvent(PH_Events.NAME_ANNOUNCE_THE_WINNING_TEAM, data.ToHashtable(), true, options);
            }
        }

        private void OnReceiveEvent(byte eventCode, object content, int senderId)
        {
            if (!IsInited)
                return;
            
            // The master ignores these events, because it originates them.
            if (!PhotonNetwork.isMasterClient && PhotonNetwork.room != null && disposable != null)
            {
                if (eventCode == PH_Events.NAME_CHANGE_GAME_STAGE)
                {
                    var receiveData = content.ToStageParam();
                    var current = stages.Find(x => x.type == receiveData.type);
                    current.timeStart = receiveData.timeStart;
                    current.duration = receiveData.duration;

                    // The previously running stage is stopped before currentStage changes, so only
                    // one stage is active at a time.
                    if (currentStage.Value != StageType.Count) {
                        stages.Find(x => x.type == currentStage.Value).instance.Stop();}

                    currentStage.Value = receiveData.type;
                }

                if (eventCode == PH_Events.NAME_CORRECT_TIME)
                {
                    var receiveData = content.ToStageParam();
                    var current = stages.Find(x => x.type == receiveData.type);
                    current.timeStart = receiveData.timeStart;
                    current.instance.CorrectTimeStart(receiveData.timeStart);
                }

                if (eventCode == PH_Events.NAME_ANNOUNCE_THE_WINNING_TEAM){

                    winnerTeam = content.ToTeam();
                }
            }
        }
    }
}

namespace PropHunt.GameStages
{
    public static class PH_Events
    {
        /// <summary>
        /// Custom event codes for stage changes, time corrections and the winner announcement. The
        /// strings below are the hashtable keys used by ToHashtable and ToStageParam.
        /// </summary>
        public static readonly byte NAME_CHANGE_GAME_STAGE = 199;
        public static readonly byte NAME_CORRECT_TIME = 198;
        public static readonly byte NAME_ANNOUNCE_THE_WINNING_TEAM = 197;
        public static readonly string PARAM_CURRENT_STATE = "currentState";
        public static readonly string PARAM_TIME_START = "timeStart";
        public static readonly string PARAM_DURATION = "duration";

        public static ExitGames.Client.Photon.Hashtable ToHashtable(this GameStageController.StageParam stageParam)
        {
            var dataTable = new ExitGames.Client.Photon.Hashtable()
            {
                { PARAM_CURRENT_STATE, stageParam.type },
                { PARAM_TIME_START, stageParam.timeStart },
                { PARAM_DURATION, stageParam.duration },
            };

            return dataTable;
        }

        public static GameStageController.StageParam ToStageParam(this object data)
        {
            // Expects the hashtable built by ToHashtable; the casts throw if a key is missing or
            // has another type.
            var dataTable = data as ExitGames.Client.Photon.Hashtable;
            var state = (GameStageController.StageType) dataTable[PARAM_CURRENT_STATE];
            var timeStart = (double)dataTable[PARAM_TIME_START];
            var duration = (double)dataTable[PARAM_DURATION];

            return new GameStageController.StageParam(state, timeStart, duration, null);
        }

        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            // For example, -3.5 clamped to 0 and double.MaxValue gives 0.
            if (val.CompareTo(min) <= 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        public static GameStageController.StageType Next(this GameStageController.StageType stageType)
        {
            // Wraps around past the last real stage: Restart (6) + 1 = 7, 7 % 7 = 0, giving Start.
            return (GameStageController.StageType) ((int)(stageType + 1) % (int) GameStageController.StageType.Count);
        }

        public static GameStageController.StageType Last(this GameStageController.StageType stageType)
        {
            return  GameStageController.StageType.Restart;
        }

        public static string ToStringTime(this double time)
        {
            // Shows only the minutes and seconds components, so 3725 seconds gives "02:05" and
            // 59.9 gives "00:59".
            var timeSpan = TimeSpan.FromSeconds(time);
            var min = timeSpan.Minutes;
            var sec = timeSpan.Seconds;
            string result = min.ToString("00") + ":" + sec.ToString("00");

            return result;
        }
    }
}

/*
 * Base component for one stage of a networked round. The controller calls Init once to hand over
 * the shared completion command. It then calls Run with a start time and duration, which builds a
 * countdown from the shared Photon clock, wires master-only auto-completion and activates the
 * object. A stage finishes by executing onCompleteStage with its own type. The master reacts to
 * any completion tagged with that type by calling Stop, which deactivates the object and clears
 * the per-run subscriptions so Run can be called again later.
 */
using System;
using System.Linq;
using PropHunt.GameStages;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PropHunt.GameStages
{
    public abstract class GameStage : bl_PhotonHelper
    {
        protected CompositeDisposable disposable = new CompositeDisposable();
        protected GameStageController.StageType stageType;
        protected double timeStart;
        protected double duration;
        /// <summary>
        /// Backing field for gameUI; re-read from GameUI.Instance whenever Unity reports it missing
        /// or destroyed.
        /// </summary>
        protected GameUI _gameUI;
        internal ReadOnlyReactiveProperty<double> timeStage;
        protected ReactiveCommand<Tuple<GameStageController.StageType, GameStageController.ResultStage>> onCompleteStage;
        protected bl_GameManager gameManager;

        protected GameUI gameUI
        {
            get
            {
                if (!_gameUI)
                {
                    _gameUI = GameUI.Instance;
                }
                return _gameUI;
            }
        }

        /// <summary>
        /// Takes the first bl_GameManager found on a root object of the active scene; gameManager
        /// stays null if none exists.
        /// </summary>
        protected virtual void Awake()
        {
            gameManager = SceneManager.GetActiveScene().GetRootGameObjects().Select(x => x.GetComponent<bl_GameManager>()).Where(x => x != null).FirstOrDefault();
        }

        internal virtual void Init(GameStageController.StageType stageType, ReactiveCommand<Tuple<GameStageController.StageType, GameStageController.ResultStage>> onCompleteStage)
        {
            this.stageType = stageType;
            this.onCompleteStage = onCompleteStage;

            // Added to the component rather than to disposable, so this listener survives Stop and
            // keeps working across repeated runs until the object is destroyed.
            onCompleteStage
                .Where(x => x.Item1 == this.stageType)
                .Where(x => PhotonNetwork.room != null && PhotonNetwork.isMasterClient)
                .Subscribe(x =>
                {
                    Stop();
                })
                .AddTo(this);
        }

        internal virtual void CorrectTimeStart(double timeStart)
        {
            // Stages without a countdown ignore corrections, since nothing reads their start time.
            if (duration > 0)
            {
                this.timeStart = timeStart;
            }
        }
        
        internal virtual void Run(
            double timeStart, 
            double duration)
        {
            this.timeStart = timeStart;
            this.duration = duration;
            // Remaining time is duration minus elapsed Photon time, floored at zero; for example
            // duration 30 and start 100 give 18 at time 112 and 0 from time 130 on. A non-positive
            // duration leaves timeStage null, meaning the stage has no timer.
            timeStage = duration <= 0
                ? null
                : GameStageController.PhotonTime
                    .Where(_ => gameObject.activeSelf && PhotonNetwork.room != null)
                    .Select(x => (this.duration - (x - this.timeStart)).Clamp(0, double.MaxValue))
                    .ToReadOnlyReactiveProperty();

            if (timeStage != null)
            {
                timeStage.AddTo(disposable);
                timeStage
                    .Where(_ => PhotonNetwork.room != null)
                    .Subscribe(x =>
                    {
                    })
                    .AddTo(disposable);
                    
            }

            InitMasterBehavior();
            InitClientBehavior();
            gameObject.SetActive(true);
            MessageSystem.HideConstantMessage();
        }

        internal virtual void InitMasterBehavior()
        {
            if (timeStage == null)
            {
                // An untimed stage completes on the master one frame after it starts.
                Observable.NextFrame()
                    .Where(_ => PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
                    .Take(1)
                    .Subscribe(_ => Complete())
                    .AddTo(disposable);
            }
            else
            {
                // Skip(1) drops the value the property replays on subscription, so completion
                // waits for a fresh clock reading of zero.
                timeStage
                    .Skip(1)
                    .Where(x => PhotonNetwork.isMasterClient && x == 0 && PhotonNetwork.room != null)
                    .Subscribe(_ => Complete())
                    .AddTo(disposable);
            }
        }

        internal virtual void InitClientBehavior()
        {
        }

        internal virtual void Complete()
        {
            Debug.Log("COMPLETE " + stageType.ToString());
            onCompleteStage.Execute(Tuple.Create(stageType, GameStageController.ResultStage.Complete));
        }

        /// <summary>
        /// Deactivation and clearing happen only once, while the object is active; the final UI is
        /// hidden on every call.
        /// </summary>
        internal virtual void Stop()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                disposable.Clear();
                timeStage = null;
            }
            if (gameUI)
                gameUI.FinalUI.SetActive(false);
        }

        /// <summary>
        /// Lets a client that has just become master finish a stage whose timer has already run out
        /// or that has no timer.
        /// </summary>
        internal void CheckNeededComplete()
        {
            if (timeStage == null)
                Complete();
            else if (timeStage.Value == 0)
                Complete();
        }

        internal virtual void OnDestroy()
        {
            if (gameObject.activeSelf)
            {
                Stop();
            }
            // Disposing rather than clearing means anything added to disposable later is disposed
            // at once.
            disposable.Dispose();
        }
    }
}

/*
 * Runs one mission's lifecycle. On start it subscribes to the asset loader and begins loading.
 * After the level loads, the master polls once a second: a player within 40 units starts the
 * mission, the nearest player beyond 80 units fails it, and the 15-unit radius around the goal
 * marks entering or leaving proximity. Each change goes through a Replicated method, which posts a
 * message from the server and applies the change locally. The Compute methods raise events only
 * when the player is in the mission's zone. Goal completion grants rewards and marks the mission
 * completed, and this completed flag is saved.
 */
using UnityEngine;
using System.Collections;
using System;
using MEC;
using Prinelix.Utilities;
using Renmelia;
using System.Reflection.Emit;
using System.Collections.Generic;
using Prinelix.UI;
using Prinelix.Language;

namespace Prinelix
{
    public class MissionControllerBase : SaveablePrefab, IMissionEventBroadcaster, IMissionDetailsProvider
    {
        /// <summary>
        /// The gap between 40 and 80 means a player standing between them neither starts nor fails
        /// the mission on a poll.
        /// </summary>
        private const float START_DISTANCE = 40f;
        private const float FAIL_DISTANCE = 80f;
        /// <summary>
        /// The proximity distance is measured from the goal's location, not from this controller.
        /// </summary>
        private const float PROXIMITY_DISTANCE = 15f;

        [SerializeField]
        private MissionAssetLoader _missionAssetLoader = null;

        [SerializeField]
        private MissionData _missionData = null;
        public IMissionData MissionData
        {
            get { return _missionData;  }
        }        

        public IMissionGoal MissionGoal { get; set; }

        /// <summary>
        /// _missionActivated is set on start and cleared on failure or completion.
        /// _missionCompleted stops polling and is saved.
        /// </summary>
        private bool _missionActivated;
        private bool _missionCompleted;
        private bool _inProximity;


        public event Action<IMissionDetailsProvider> MissionStarted;
        protected virtual void OnMissionStarted(IMissionDetailsProvider missionDetailsProvider)
        {
            MissionStarted.Raise(missionDetailsProvider);
            // The session is marked busy while a mission runs, and completion, failure and ending
            // clear it.
            MultiplayerMng.UpdateSessionToken_IsBusy(true);
        }

        public event Action<IMissionDetailsProvider> MissionCompleted;
        protected virtual void OnMissionCompleted(IMissionDetailsProvider missionDetailsProvider)
        {
            MissionCompleted.Raise(missionDetailsProvider);
            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        public event Action MissionFailed;
        protected virtual void OnMissionFailed()
        {
            MissionFailed.Raise();
            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        public event Action MissionEnded;
        protected virtual void OnMissionEnded()
        {
            MissionEnded.Raise();
            MultiplayerMng.UpdateSessionToken_IsBusy(false);
        }

        public event Action EnteredMissionProximity;
        protected virtual void OnEnteredMissionProximity()
        {
            EnteredMissionProximity.Raise();
        }

        public event Action LeftMissionProximity;
        protected virtual void OnLeftMissionProximity()
        {
            LeftMissionProximity.Raise();
        }

        private void Start()
        {
            // Unity runs this IEnumerator<float> as a coroutine, and each yielded 0f waits one
            // frame.
            StartCoroutine(Initialize_Sequence());
        }

        private IEnumerator<float> Initialize_Sequence()
        {
            // The handlers are attached before Load is called, so no load outcome is raised
            // without them.
            _missionAssetLoader.LoadedGoal += MissionAssetLoader_LoadedGoal;
            _missionAssetLoader.LoadFailed += MissionAssetLoader_LoadFailed;
            _missionAssetLoader.Load();
            
            // Only the master polls. Other peers change state through the replicated messages.
            if (Game.Mode.IsMaster())
            {
                while (LevelLoader.IsLoading())
                {
                    yield return 0f;
                }

                // The method is named by a string, so renaming it stops the polling without any
                // error. The first poll runs at once, then every second.
                InvokeRepeating("PollActivation_InvokeRepeating", 0f, 1f);
            }
        }

        private void OnDestroy()
        {
            MissionStarted = null;
            MissionCompleted = null;
            MissionFailed = null;
            MissionEnded = null;
            EnteredMissionProximity = null;
            LeftMissionProximity = null;
        }

        private void PollActivation_InvokeRepeating()
        {
            if (_missionCompleted)
            {
                // Once the mission is completed, the poll cancels itself for good.
                CancelInvoke("PollActivation_InvokeRepeating");
                return;
            }

            // A tick is skipped until the goal has loaded, and while a server join is in progress.
            if (MissionGoal == null || LevelLoader.IsServerJoinInProgress)
            {
                return;
            }

            float pollDistance;
            IPlayer player = PlayerUtilities.FindClosestPlayer(transform.position, out pollDistance, float.PositiveInfinity, false);
            // For example, the closest player at 30 units with the mission inactive starts it. At
            // 90 units with the mission active it fails, and the return skips the proximity check.
            if (pollDistance < START_DISTANCE && !_missionActivated)
            {
                ReplicatedComputeMissionStarted(player);
            }
            else if (pollDistance > FAIL_DISTANCE && _missionActivated)
            {
                ReplicatedComputeMissionFailed(player);
                return;
            }

            player = PlayerUtilities.FindClosestPlayer(MissionGoal.Location, out pollDistance, float.PositiveInfinity, false);
            // For example, a goal distance of 10 enters proximity and 20 leaves it. At exactly 15
            // units neither branch runs.
            if (pollDistance < PROXIMITY_DISTANCE && !_inProximity)
            {
                ReplicatedComputeEnteredMission(player);
                return;
            }
            else if (pollDistance > PROXIMITY_DISTANCE && _inProximity)
            {
                ReplicatedComputeLeftMission(player);
                return;
            }
        }

        void ComputeMissionStarted(IPlayer player)
        {
            Zone playerZone = StrandedWorld.GetZone(player.transform.position);
            Zone missionZone = StrandedWorld.GetZone(transform.position);
            // The event is raised only for a player in the mission's zone. _missionActivated is
            // set either way, so the next poll does not retry the start.
            if (playerZone == missionZone)
            {
                OnMissionStarted(this);
            }

            _missionActivated = true;
        }

        void ComputeMissionFailed(IPlayer player)
        {
            Zone playerZone = StrandedWorld.GetZone(player.transform.position);
            Zone missionZone = StrandedWorld.GetZone(transform.position);
            if (playerZone == missionZone)
            {
                OnMissionFailed();
                OnMissionEnded();
            }

            // The goal is reset and activation cleared even when the zones differ, so a later
            // approach within 40 units starts the mission again.
            MissionGoal.Reset();
            _missionActivated = false;
        }

        void ComputeEnteredMission(IPlayer player)
        {
            Zone playerZone = StrandedWorld.GetZone(player.transform.position);
            Zone missionZone = StrandedWorld.GetZone(transform.position);
            if (playerZone == missionZone)
            {
                OnEnteredMissionProximity();
                // _inProximity changes only for a player in the same zone. A player in another
                // zone is therefore re-checked on every poll.
                _inProximity = true;
            }
        }

        void ComputeLeftMission(IPlayer player)
        {
            Zone playerZone = StrandedWorld.GetZone(player.transform.position);
            Zone missionZone = StrandedWorld.GetZone(transform.position);
            if (playerZone == missionZone)
            {
                OnLeftMissionProximity();
                _inProximity = false;
            }
        }

        private void MissionAssetLoader_LoadedGoal(IMissionGoal goal)
        {
            // Every peer stores the goal, but only the master listens for Completed, because
            // completion reaches the other peers through replication.
            MissionGoal = goal;

            if (Game.Mode.IsMaster())
            {
                MissionGoal.Completed += MissionGoal_Completed;
            }
        }

        private void MissionAssetLoader_LoadFailed()
        {
            // The failure only shows a four-second notice, and nothing retries the load.
            LocalizedNotification missionAssetLoaderFailedNotification = new LocalizedNotification(new Notification());
            missionAssetLoaderFailedNotification.Priority = NotificationPriority.Immediate;
            missionAssetLoaderFailedNotification.Duration = 4f;
            missionAssetLoaderFailedNotification.MessageText.SetTerm("MISSIONS_MISSION_ASSET_LOADER_FAILED");
            missionAssetLoaderFailedNotification.Raise();
        }

        private void MissionGoal_Completed()
        {
            // The closest player to the controller is used only for the zone check on mission end.
            ReplicatedMissionGoal_CompletedCore(PlayerUtilities.FindClosestPlayer(transform.position, float.PositiveInfinity));
        }

        void MissionGoal_CompletedCore(IPlayer player)
        {
            _missionCompleted = true;
            _missionActivated = false;
            // Each peer that runs this calls DoRewards with its own local player.
            MissionData.RewardProvider.DoRewards(PlayerRegistry.LocalPlayer);
            // Completion is always raised, while MissionEnded also needs the player to be in the
            // mission's zone.
            OnMissionCompleted(this);

            Zone playerZone = StrandedWorld.GetZone(player.transform.position);
            Zone missionZone = StrandedWorld.GetZone(transform.position);
            if (playerZone == missionZone)
            {
                OnMissionEnded();
            }
        }
        
        //----------------------------------------
        // Multiplayer
        
        public class ReplicateMissionGoal_Completed : MultiplayerMessage
        {
            [Replicate] public SaveablePrefab MissionSaveablePrefab;
            [Replicate] public IPlayer Player;
            /// <summary>
            /// The receiving peer casts the replicated SaveablePrefab back to the controller and
            /// applies the completion there.
            /// </summary>
            override public void OnPeer() { ((MissionControllerBase)MissionSaveablePrefab).MissionGoal_CompletedCore(Player); }
        }

        void ReplicatedMissionGoal_CompletedCore(IPlayer player)
        {
            // The same pattern is used by every Replicated method below: only the server posts,
            // and the caller then always applies the change locally.
            if (Game.Mode.IsServer())
            {
                new ReplicateMissionGoal_Completed { MissionSaveablePrefab = this, Player = player }.Post();
            }

            MissionGoal_CompletedCore(player);
        }

        public class ReplicateMissionStarted : MultiplayerMessage
        {
            [Replicate] public SaveablePrefab MissionSaveablePrefab;
            [Replicate] public IPlayer Player;
            override public void OnPeer() { ((MissionControllerBase)MissionSaveablePrefab).ComputeMissionStarted(Player); }
        }

        void ReplicatedComputeMissionStarted(IPlayer player)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicateMissionStarted { MissionSaveablePrefab = this, Player = player }.Post();
            }

            ComputeMissionStarted(player);
        }

        public class ReplicateMissionFailed : MultiplayerMessage
        {
            [Replicate] public SaveablePrefab MissionSaveablePrefab;
            [Replicate] public IPlayer Player;
            override public void OnPeer() { ((MissionControllerBase)MissionSaveablePrefab).ComputeMissionFailed(Player); }
        }

        void ReplicatedComputeMissionFailed(IPlayer player)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicateMissionFailed { MissionSaveablePrefab = this, Player = player }.Post();
            }

            ComputeMissionFailed(player);
        }

        public class ReplicateEnteredMission : MultiplayerMessage
        {
            [Replicate] public SaveablePrefab MissionSaveablePrefab;
            [Replicate] public IPlayer Player;
            override public void OnPeer() { ((MissionControllerBase)MissionSaveablePrefab).ComputeEnteredMission(Player); }
        }

        void ReplicatedComputeEnteredMission(IPlayer player)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicateEnteredMission { MissionSaveablePrefab = this, Player = player }.Post();
            }

            ComputeEnteredMission(player);
        }

        public class ReplicateLeftMission : MultiplayerMessage
        {
            [Replicate] public SaveablePrefab MissionSaveablePrefab;
            [Replicate] public IPlayer Player;
            override public void OnPeer() { ((MissionControllerBase)MissionSaveablePrefab).ComputeLeftMission(Player); }
        }

        void ReplicatedComputeLeftMission(IPlayer player)
        {
            if (Game.Mode.IsServer())
            {
                new ReplicateLeftMission { MissionSaveablePrefab = this, Player = player }.Post();
            }

            ComputeLeftMission(player);
        }

        //-------------

        public override Prinelix.Serialization.Json.JObject Save()
        {
            // The save writes the base data, the transform, and the completed flag under the keys
            // that Load reads.
            Prinelix.Serialization.Json.JObject data = base.Save();

            Prinelix.Serialization.Json.JObject transformData = Prinelix.Serialization.Json.JSerializer.Serialize(transform);
            data.AddField("Transform", transformData);
            // A completed mission stays completed in the saved game.
            data.AddField("Completed", _missionCompleted);

            return data;
        }

        public override void Load(Prinelix.Serialization.Json.JObject data)
        {
            base.Load(data);

            Prinelix.Serialization.Json.JSerializer.DeserializeInto(data.GetField("Transform"), transform);

            CompleteTransformSerialization();

            Prinelix.Serialization.Json.JObject completed = data.GetField("Completed");
            // A save without a Completed field loads as not completed.
            _missionCompleted = completed != null && completed.GetValue<bool>();
        }
    }
}

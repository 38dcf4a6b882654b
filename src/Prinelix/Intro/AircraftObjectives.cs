/*
 * Tracks a fixed list of objectives for the aircraft and drives a checklist notification from
 * them. Start waits until LevelLoader finishes loading, so that Load has already marked saved
 * objectives complete and set _loaded. Initialize then either shows the intro checklist and
 * subscribes to each objective's Completed event, or, for a loaded save with everything done, goes
 * straight to the final "go home" checklist. Once all objectives are complete, the checklist is
 * swapped for that final one and ObjectivesCompleted fires. The proximity handlers raise and
 * dispose whichever checklist is current.
 */
using System.Collections;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using RewiredConsts;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Intro
{
    public class AircraftObjectives : SerializedMonoBehaviour, ISaveable
    {
        [SerializeField]
        private ObjectiveBase[] _objectives;

        private ChecklistNotification _checklistNotification;
        /// <summary>
        /// Set by Load, even when there was no saved objective data.
        /// </summary>
        private bool _loaded;
        
        [Header("EVENTS")]
        public UnityEvent ObjectiveCompleted;
        public UnityEvent ObjectivesCompleted;

        private IEnumerator Start()
        {
            while (LevelLoader.IsLoading())
            {
                yield return null;
            }
            
            Initialize();
        }

        private void Initialize()
        {
            // With a finished save, no Completed handlers are attached because nothing remains to
            // complete.
            if (_loaded && IsAllObjectivesCompleted())
            {
                _checklistNotification = GetFinalObjectiveNotification();
                return;
            }

            var notification = new LocalizedNotification(new Notification());
            notification.Priority = NotificationPriority.Immediate;
            notification.Duration = -1;
            notification.MessageText.SetTerm("AIRCRAFT_NTF_THIS_COULD_BE_MY_ESCAPE");
            _checklistNotification = new ChecklistNotification(notification);
            _checklistNotification.SetObjectives(_objectives);

            foreach (var obj in _objectives)
            {
                obj.Completed += Objective_Completed;
            }
        }

        private void OnDestroy()
        {
            foreach (var obj in _objectives)
            {
                obj.Completed -= Objective_Completed;
            }
        }

        public void EndGameVfx_ObjectivesCompleted()
        {
            _checklistNotification.Raise();
        }

        /// <summary>
        /// Disposed is cleared so that a checklist disposed when the player last left can be raised
        /// again, now for the local player.
        /// </summary>
        public void EndGame_EnteredProximity()
        {
            _checklistNotification.PlayerId = PlayerRegistry.LocalPlayer.Id;
            _checklistNotification.Disposed = false;
            _checklistNotification.Raise();
        }

        public void EndGame_LeftProximity()
        {
            _checklistNotification.Dispose();
        }

        /// <summary>
        /// Only the first objective with this id counts. An unknown id or an already completed
        /// objective does nothing, and ObjectiveCompleted fires only when an objective is newly
        /// completed.
        /// </summary>
        public void CompleteObjective(int id)
        {
            var objective = _objectives.FirstOrDefault(o => o.Id == id);
            
            if (objective != null && !objective.IsCompleted)
            {
                objective.Complete();
                ObjectiveCompleted?.Invoke();
            }
        }

        public void CompleteFinalObjective()
        {
            _checklistNotification.Dispose();
        }

        /// <summary>
        /// Handler attached to each objective's Completed event in Initialize; it acts only once
        /// the last open objective has been completed.
        /// </summary>
        private void Objective_Completed(ObjectiveBase objective)
        {
            if (IsAllObjectivesCompleted())
            {
                // The intro checklist is disposed before it is replaced, so it does not stay on
                // screen beside the final one.
                _checklistNotification?.Dispose();
                _checklistNotification = GetFinalObjectiveNotification();
                ObjectivesCompleted?.Invoke();
            }
        }

        /// <summary>
        /// An empty objectives array counts as all completed.
        /// </summary>
        private bool IsAllObjectivesCompleted()
        {
            return _objectives.All(o => o.IsCompleted);
        }

        private bool CheckObjectiveIds()
        {
            var count = _objectives.Select(o => o.Id).Distinct().Count();
            return count != _objectives.Length;
        }

        private ChecklistNotification GetFinalObjectiveNotification()
        {
            var notification = new LocalizedNotification(new Notification());
            notification.Priority = NotificationPriority.Immediate;
            notification.Duration = -1;
            
            notification.MessageText.SetTerm("AIRCRAFT_OBJECTIVE_GO_HOME");
            
            // The final checklist holds a single objective built here, which is not part of
            // _objectives.
            var finalObjective = new LocalizedObjective(new Objective(1));
            finalObjective.DescriptionText.SetTerm("AIRCRAFT_OBJECTIVE_GO_HOME");
            var checklist = new ChecklistNotification(notification);
            checklist.SetObjectives(new ObjectiveBase[] { finalObjective });
            
            return checklist;
        }

        public JObject Save()
        {
            var data = new JObject();

            var objectivesData = new JObject();

            for (int i = 0; i < _objectives.Length; ++i)
            {
                var objective = _objectives[i];

                var obData = new JObject();
                // The id is written as a float and read back in Load with GetValue<int>.
                obData.AddField("Id", (float)objective.Id);
                obData.AddField("IsCompleted", objective.IsCompleted);
                // Every entry is added under the key "Objective"; Load reads the entries back by
                // walking Children instead of looking them up by key.
                objectivesData.AddField("Objective", obData);
            }

            data.AddField("Objectives", objectivesData);

            return data;
        }

        public void Load(JObject data)
        {
            var objectivesData = data.GetField("Objectives");

            if (objectivesData != null && objectivesData.IsNull() == false)
            {
                // Completion is only ever added: entries marked false, or whose id matches no
                // objective, leave the objectives unchanged.
                for (int i = 0; i < objectivesData.Children.Count; ++i)
                {
                    var objectiveData = objectivesData.Children[i];

                    var isCompleted = objectiveData.GetField("IsCompleted").GetValue<bool>();

                    if (isCompleted)
                    {
                        var id = objectiveData.GetField("Id").GetValue<int>();
                        var objective = _objectives.FirstOrDefault(o => o.Id == id);

                        if (objective != null)
                        {
                            objective.Complete();
                        }
                    }
                }
            }

            _loaded = true;
        }
    }
}

/*
 * Runs a single tutorial as an ordered chain of sequence nodes plus a list of objectives, switched
 * on and off by the general Tutorial option. Start links each node to the next and subscribes to
 * option and objective events. It then waits until loading ends plus three seconds before applying
 * the option: turning it on replays recorded objective completions and executes the first
 * incomplete node, and turning it off kills all nodes. Objective completion events are recorded by
 * id even while the tutorial is off. Save and Load store completion flags keyed by list position,
 * and completing the last objective raises Completed.
 */
namespace Prinelix
{
  using Sirenix.OdinInspector;
  using Sirenix.Serialization;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Prinelix.Events;
  using Prinelix.Serialization.Json;
  using Prinelix.Utilities;
  using Renmelia;
  using System.Linq;
  using UnityEngine;
  using static LevelLoader;

  public class Tutorial : SerializedMonoBehaviour, IPersistentSaveable
  {
    public static Tutorial Instance { get; private set; }
    public event Action Completed;

    [SerializeField, Header("TUTORIAL SEQUENCE")]
    private List<SequenceNodeBase> _sequenceNodes = new List<SequenceNodeBase>();
    [OdinSerialize, Header("TUTORIAL OBJECTIVES")]
    private List<ObjectiveBase> _objectives;

    private bool _enabled = true;
    private bool _previousState;

    private HashSet<int> _completedObjectives = new HashSet<int>();


    #region MonoBehaviour

    private void Awake()
    {
      // A second instance destroys its own GameObject and never becomes Instance.
      if (Instance != null)
      {
        BravaNia.Destroy(gameObject);
        return;
      }
      Instance = this;
    }

    private IEnumerator Start()
    {
      InitializeSequenceNodes();
      // Completing the last objective in the list is what raises the public Completed event.
      _objectives.Last().Completed += LastObjective_Completed;
      EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
      EventManager.AddListener<TutorialObjectiveCompletedEvent>(EventManager_TutorialObjectiveCompletedEvent);

      while (IsLoading()) yield return null;
      yield return new WaitForSeconds(3f);

      LoadOptions();
    }

    private void OnDestroy()
    {
      _objectives.Last().Completed -= LastObjective_Completed;
      Completed = null;
      UnsubscribeEvents();
      if (Instance == this) Instance = null;
    }

    private void UnsubscribeEvents()
    {
      EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
      EventManager.RemoveListener<TutorialObjectiveCompletedEvent>(EventManager_TutorialObjectiveCompletedEvent);
    }

    #endregion

    #region Event Handling

    private void LoadOptions()
    {
      if (IsLoading()) return;
      
      if (_sequenceNodes.Last().Completed)
      {
        // Once the final node is completed, the tutorial stops reacting to options and objectives;
        // nodes are killed only if the tutorial was running.
        if (_previousState) KillSequenceNodes();
        UnsubscribeEvents();
        return;
      }

      _enabled = Options.GeneralSettings.Tutorial == Quality_OFF_ON.ON;
      // _previousState starts false, so the first call with the option ON begins the sequence,
      // while OFF does nothing until the option has been ON.
      if (_previousState != _enabled)
      {
        if (_enabled) BeginSequence();
        else KillSequenceNodes();

        _previousState = _enabled;
      }
    }

    private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
    {
      LoadOptions();
    }
    
    private void EventManager_TutorialObjectiveCompletedEvent(TutorialObjectiveCompletedEvent e)
    {
      // The id is recorded before the enabled check so that BeginSequence can replay completions
      // that happened while the tutorial was off.
      _completedObjectives.Add(e.Id);
      if (!_enabled) return;

      ObjectiveBase objective = GetObjective(e.Id);
      if (objective != null) objective.Complete();
    }

    #endregion

    #region Main Tutorial

    private void InitializeSequenceNodes()
    {
      // Wire up sequence nodes
      for (int i = 0; i < _sequenceNodes.Count; i++)
      {
        SequenceNodeBase node = _sequenceNodes[i];
        node.Initialize();

        int nextIndex = i + 1;
        // The last node is given no successor here, so Continue on it ends the chain unless a
        // successor was set elsewhere.
        if (nextIndex < _sequenceNodes.Count)
          node.NextSequenceNode = _sequenceNodes[nextIndex];
      }
    }

    private void BeginSequence()
    {
      // The sequence never starts in co-op mode.
      if (!_enabled || Game.Mode.IsCoop()) return;

      // Complete objectives that have been saved as already completed
      foreach (int id in _completedObjectives)
      {
        ObjectiveBase objective = GetObjective(id);
        if (objective != null) objective.Complete();
      }

      // Find the first uncompleted sequence node
      SequenceNodeBase firstIncompleteNode = null;
      for (int i = 0; i < _sequenceNodes.Count; i++)
      {
        SequenceNodeBase node = _sequenceNodes[i];
        if (node.Completed) continue;

        if (firstIncompleteNode == null)
          firstIncompleteNode = node;

        if (node.NextSequenceNode == null && i < _sequenceNodes.Count -1)
          Debug.LogError("TUTORIAL :: " + node + " does NOT have a NextSequenceNode set!");

        // Every incomplete node is reset, not only the first, so nodes later in the chain start
        // fresh when they are reached.
        node.Reset();
      }

      // Execute the first uncompleted sequence node
      if (firstIncompleteNode != null) 
        firstIncompleteNode.Execute();
    }

    private void KillSequenceNodes()
    {
      for (int i = 0; i < _sequenceNodes.Count; i++)
        _sequenceNodes[i].Kill();
    }

    private ObjectiveBase GetObjective(int id)
    {
      foreach (var objective in _objectives)
        if (objective.Id == id) return objective;

      return null;
    }

    #endregion

    #region Event Handling

    private void LastObjective_Completed(ObjectiveBase objective)
    {
      Completed?.Invoke();
    }

    #endregion

    #region Database Save/Load

    public JObject Save()
    {
      JObject data = new JObject();
      for (int i = 0; i < _sequenceNodes.Count; i++)
        data.AddField("SN_Completed_" + i, _sequenceNodes[i].Completed);

      for (int i = 0; i < _objectives.Count; i++)
        data.AddField("OBJ_Completed_" + i, _completedObjectives.Contains(_objectives[i].Id));

      return data;
    }

    public void Load(JObject data)
    {
      // Load sequence nodes
      for (int i = 0; i < _sequenceNodes.Count; i++)
      {
        JObject field = data.GetField("SN_Completed_" + i);
        // A missing field leaves the node or objective incomplete, and Load never clears a
        // completion that is already set.
        if (field != null && field.GetValue<bool>())
          _sequenceNodes[i].Complete();
      }

      // Load objectives
      for (int i = 0; i < _objectives.Count; i++)
      {
        JObject field = data.GetField("OBJ_Completed_" + i);
        if (field != null && field.GetValue<bool>())
          _completedObjectives.Add(_objectives[i].Id);
      }
    }

    #endregion

  }
}

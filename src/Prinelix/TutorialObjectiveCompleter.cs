/*
 * Raises a tutorial objective completed event for a configured id at most once per component,
 * either on Start when _completeOnStart is set or whenever Complete is called.
 */
using Prinelix.Events;
using UnityEngine;

namespace Prinelix
{
  public class TutorialObjectiveCompleter : MonoBehaviour
  {
    [SerializeField]
    private int _tutorialObjectiveId;

    [SerializeField]
    private bool _completeOnStart;
    private bool _completed;

    private void Start()
    {
      if (_completeOnStart)
        Complete();
    }

    public void Complete()
    {
      if (_completed) return;

      EventManager.RaiseEvent(new TutorialObjectiveCompletedEvent(_tutorialObjectiveId));
      _completed = true;
    }
  }
}

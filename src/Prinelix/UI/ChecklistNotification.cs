/*
 * Notification decorator carrying a list of objectives; raising it publishes an event typed to
 * this class, so checklist presenters can read the objectives.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Events;

namespace Prinelix.UI
{
  public class ChecklistNotification : NotificationDecoratorBase
  {
    [SerializeField]
    private ObjectiveBase[] _objectives;

    public IEnumerable<ObjectiveBase> Objectives
    {
      get
      {
        return _objectives;
      }
    }

    public ChecklistNotification(NotificationBase decorated) : base(decorated)
    {

    }

    public void SetObjectives(params ObjectiveBase[] objectives)
    {
      _objectives = objectives;
    }

    /// <summary>
    /// Raises its own typed event rather than delegating to the wrapped notification.
    /// </summary>
    public override void Raise()
    {
      EventManager.RaiseEvent(new NewNotificationEvent<ChecklistNotification>(this));
    }
  }
}

/*
 * Defines tutorial steps that each know their successor. A notification step raises its
 * notification, completes when the notification finishes uninterrupted, and then executes the next
 * step. The checklist variant also completes once every objective on its notification reports
 * completion.
 */
namespace Prinelix
{
  using System;
  using Prinelix.UI;
  using Sirenix.OdinInspector;
  using UnityEngine;
  using System.Linq;

  public class NotificationSequenceNode<TNotification> : SequenceNodeBase where TNotification : NotificationBase
  {
    [SerializeField]
    private TNotification _notification;
    public TNotification Notification => _notification;

    private bool _listeningForFinish;

    public override void Reset()
    {
      _notification.Disposed = false;
      _notification.Interrupted = false;
      base.Reset();
    }

    public override void Execute()
    {
      // The flag keeps repeated Execute calls from adding the Finished handler more than once.
      if (!_listeningForFinish)
      {
        _notification.Finished += Notification_Finished;
        _listeningForFinish = true;
      }

      _notification.Raise();
    }

    public override void Complete()
    {
      base.Complete();
      _notification.Dispose();
    }

    public override void Kill()
    {
      // Marking the notification as interrupted stops a later Finished callback from completing
      // this node.
      if (!_notification.Disposed)
        _notification.Interrupted = true;

      _notification.Dispose();
      base.Kill();
    }

    public void Notification_Finished(NotificationBase sender)
    {
      _notification.Finished -= Notification_Finished;
      _listeningForFinish = false;

      if (!_notification.Interrupted) Complete();
      // Completed is checked again because an interrupted notification leaves the node incomplete
      // unless it was completed elsewhere, such as by its checklist.
      if (Completed) Continue();
    }
  }

  public class NotificationSequenceNode : NotificationSequenceNode<NotificationBase> { }

  public class ChecklistNotificationSequenceNode : NotificationSequenceNode<ChecklistNotification>
  {
    public override void Initialize()
    {
      base.Initialize();
      foreach (var objective in Notification.Objectives)
        objective.Completed += Objective_Completed;
    }

    private void Objective_Completed(ObjectiveBase objective)
    {
      // Each objective event rechecks the whole list, so the node completes only when the last
      // outstanding objective finishes.
      if (Notification.Objectives.All(o => o.IsCompleted))
        Complete();
    }

    public override void Complete()
    {
      foreach (var objective in Notification.Objectives)
        objective.Completed -= Objective_Completed;

      base.Complete();
    }
  }

  [Serializable]
  public abstract class SequenceNodeBase
  {
    public SequenceNodeBase NextSequenceNode { get; set; }
    public bool Completed { get { return _completed; } }
    private bool _completed;

    public virtual void Initialize() { }
    public virtual void Reset() { _completed = false; }
    public abstract void Execute();
    public virtual void Complete() { _completed = true; }
    public void Continue()
    {
      // On a node with no successor this does nothing.
      NextSequenceNode?.Execute();
    }

    public virtual void Kill() { }
  }
}

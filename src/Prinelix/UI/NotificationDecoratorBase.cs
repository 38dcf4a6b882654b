/*
 * Base for notification decorators. It wraps another notification and forwards priority, duration,
 * player id, title, message and the suspension, interrupted and disposed flags to it, so stacked
 * decorators share one state. Raise delegates by default, and subclasses override it to publish
 * their own typed event. Finishing finishes the wrapped notification, then raises this decorator's
 * own Finished event.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
  public abstract class NotificationDecoratorBase : NotificationBase
  {
    [SerializeField]
    private NotificationBase _notification;

    public override NotificationPriority Priority
    {
      get
      {
        return _notification.Priority;
      }
      set
      {
        _notification.Priority = value;
      }
    }

    public override float Duration
    {
      get
      {
        return _notification.Duration;
      }
      set
      {
        _notification.Duration = value;
      }
    }

    public override int PlayerId
    {
      get
      {
        return _notification.PlayerId;
      }
      set
      {
        _notification.PlayerId = value;
      }
    }

    public override string Title
    {
      get
      {
        return _notification.Title;
      }
    }

    public override string Message
    {
      get
      {
        return _notification.Message;
      }
    }

    public override bool SurviveSuspension
    {
      get
      {
        return _notification.SurviveSuspension;
      }
      set
      {
        _notification.SurviveSuspension = value;
      }
    }

    public override bool Interrupted
    {
      get
      {
        return _notification.Interrupted;
      }
      set
      {
        _notification.Interrupted = value;
      }
    }

    public override bool Disposed
    {
      get
      {
        return _notification.Disposed;
      }
      set
      {
        _notification.Disposed = value;
      }
    }

    /// <summary>
    /// Separate from the wrapped notification's event; only this class's Finish raises it.
    /// </summary>
    public override event Action<NotificationBase> Finished;

    protected NotificationDecoratorBase(NotificationBase notification)
    {
      _notification = notification;
    }

    public override void Raise()
    {
      _notification.Raise();
    }

    public override void Finish()
    {
      _notification.Finish();

      // Subscribers receive the decorator, not the wrapped notification, and the event is cleared
      // afterwards, so a second Finish notifies no one.
      Action<NotificationBase> finished = Finished;
      if (finished != null)
        finished(this);

      Finished = null;
    }
  }
}

/*
 * Notification decorator whose title and message are localized text: the title defaults to a fixed
 * term and the message starts empty. Raising it publishes an event typed to this class. The static
 * Post overloads build one for a player and raise it, returning early when that player is not the
 * owner, so only the owning side posts. They differ in whether the message comes from a term, a
 * term plus arguments, or a ready LocalizedText.
 */
using UnityEngine;
using Prinelix.Events;
using static Prinelix.Player;
using Prinelix.Language;

namespace Prinelix.UI
{
  public class LocalizedNotification : NotificationDecoratorBase
  {
    public LocalizedText TitleText
    {
      get
      {
        return _titleText;
      }
      set
      {
        _titleText = value;
      }
    }

    public LocalizedText MessageText
    {
      get
      {
        return _messageText;
      }
      set
      {
        _messageText = value;
      }
    }


    /// <summary>
    /// Both getters convert the localized text with ToString each time they are read.
    /// </summary>
    public override string Title
    {
      get
      {
        return TitleText.ToString();
      }
    }

    public override string Message
    {
      get
      {
        return _messageText.ToString();
      }
    }

    [SerializeField]
    private LocalizedText _titleText = new LocalizedText("NOTIFICATION_NEW_NOTIFICATION_TITLE");

    [SerializeField]
    private LocalizedText _messageText = new LocalizedText();



    public LocalizedNotification(NotificationBase decorated) : base(decorated)
    {

    }

    public override void Raise()
    {
      EventManager.RaiseEvent(new NewNotificationEvent<LocalizedNotification>(this));
    }

    public static void Post(IPlayer player, NotificationPriority priority, float duration, string term)
    {
      if (!player.IsOwner)
      {
        return;
      }
      // The message term is set on the default LocalizedText after construction.
      var notification = new LocalizedNotification(new Notification()
      {
        Priority = priority,
        Duration = duration,
        PlayerId = player.Id
      }
      );

      notification.MessageText.SetTerm(term);
      notification.Raise();
    }

    public static void Post(IPlayer player, NotificationPriority priority, float duration, LocalizedText message, bool surviveSuspension = false)
    {
      if (!player.IsOwner)
      {
        return;
      }
      // Here the initializer targets the decorator itself: its setters forward priority, duration,
      // player id and the suspension flag to the wrapped Notification, while MessageText replaces
      // the default text.
      var notification = new LocalizedNotification(new Notification())
      {
        Priority = priority,
        Duration = duration,
        PlayerId = player.Id,
        MessageText = message,
        SurviveSuspension = surviveSuspension
      };

      notification.Raise();
    }

    public static void Post(IPlayer player, NotificationPriority priority, float duration, string term, params string[] args)
    {
      if (!player.IsOwner)
      {
        return;
      }
      var notification = new LocalizedNotification(new Notification()
      {
        Priority = priority,
        Duration = duration,
        PlayerId = player.Id
      }
      );

      notification.MessageText.SetTerm(term);
      // The arguments are set after the term, on the same LocalizedText.
      notification.MessageText.SetArgs(args);
      notification.Raise();
    }
  }
}

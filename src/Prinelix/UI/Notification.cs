/*
 * Inspector-configured notification that holds its own priority, duration, texts and flags. Raise
 * publishes it as a Notification event, and Finish fires Finished at most once.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
	public class Notification : NotificationBase
	{
		[SerializeField] private NotificationPriority _priority = NotificationPriority.Normal;
		/// <summary>
		/// -1 is the value the show sequence treats as no time limit, so the notification stays
		/// until it is interrupted or disposed.
		/// </summary>
		[SerializeField] private float _duration = -1;
		[SerializeField] private string _titleText = "";
		[SerializeField] private string _messageText = "";

		[SerializeField] private bool _surviveSuspension = false;

		public override NotificationPriority Priority { get { return _priority; } set { _priority = value; } }
		public override float Duration { get { return _duration; } set { _duration = value; } }
		public string TitleText { get { return _titleText; } set { _titleText = value; } }
		public string MessageText { get { return _messageText; } set { _messageText = value; } }
		public override int PlayerId { get; set; }

		public override string Title
		{
			get
			{
				// Titles that are only whitespace also fall back to the default. Message returns
				// MessageText unchanged, even when it is empty.
				if (string.IsNullOrWhiteSpace(_titleText))
				{
					return DEFAULT_TITLE_TEXT;
				}

				return TitleText;
			}
		}
		private const string DEFAULT_TITLE_TEXT = "New Notification!";

		public override string Message { get { return MessageText; } }
		public override bool SurviveSuspension { get { return _surviveSuspension; } set { _surviveSuspension = value; } }
		public override bool Interrupted { get; set; }
		public override bool Disposed { get; set; }

		public override event Action<NotificationBase> Finished;

		public override void Raise()
		{
			Events.EventManager.RaiseEvent(new NewNotificationEvent<Notification>(this));
		}

		public override void Finish()
		{
			// Finished is cleared after it fires, so later Finish calls do nothing and the
			// handlers run only once.
			if (Finished != null)
			{
				Finished(this);
				Finished = null;
			}
		}
	}
}

/*
 * Per-notification presenter base with two empty concrete presenters. Initialize writes the title
 * and message to the view. Show_Yieldable shows the view, fires the show event and waits until the
 * duration elapses or the notification is interrupted or disposed. Hide_Yieldable fires the hide
 * event, awaits the view's hide coroutine and clears the notification. ForceHide kills both
 * sequences for suspension.
 */
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities;
using MEC;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public class DayNotificationPresenter : NotificationPresenterBase<DayNotification, UDayNotificationViewAdapter>
	{
	}

	public class GeneralNotificationPresenter : NotificationPresenterBase<NotificationBase, NotificationViewAdapterBase>
	{
	}

	public abstract class NotificationPresenterBase<TNotification, TView> : MonoBehaviour, INotificationPresenter<TNotification>
		where TNotification : NotificationBase
		where TView : NotificationViewAdapterBase
	{
		[SerializeField] private TView _view = null;

		private TNotification _notification = null;
		private CoroutineHandle _showSequence;
		private CoroutineHandle _hideSequence;
		[SerializeField] private UnityEvent _show;
		[SerializeField] private UnityEvent _hide;

		protected TView View
		{
			get { return _view; }
		}
		protected TNotification Notification
		{
			get { return _notification; }
		}

		private void Awake()
		{
			if (_view == null)
			{
				Debug.LogError(GetType() + ":: No view component assigned!");
				_view = NullNotificationViewAdapter.Instance as TView;
			}
		}

		private void Start()
		{
			// Starts hidden so nothing is visible until the queue calls Show_Yieldable.
			_view.Hide();
		}

		public virtual void Initialize(TNotification notification)
		{
			_notification = notification;

			_view.TitleLabel.Text = _notification.Title;
			_view.MessageLabel.Text = _notification.Message;
		}

		public float Show_Yieldable()
		{
			_showSequence = Timing.RunCoroutine(Show_Sequence());

			return Timing.WaitUntilDone(_showSequence);
		}

		public float Hide_Yieldable()
		{
			_hideSequence = Timing.RunCoroutine(Hide_Sequence());

			return Timing.WaitUntilDone(_hideSequence);
		}

		public void ForceHide()
		{
			Timing.KillCoroutines(_showSequence);
			Timing.KillCoroutines(_hideSequence);

			_view.Hide();
		}

		protected IEnumerator<float> Show_Sequence()
		{
			_view.Show();

			if (_show != null)
			{
				_show.Invoke();
			}

			float timer = 0;

			// Duration -1 means no limit. For example, with Duration 2 the timer adds each frame's
			// deltaTime, and the loop ends on the first frame it exceeds 2. A null notification
			// ends the loop at once.
			while (_notification != null && _notification.Interrupted == false && _notification.Disposed == false)
			{
				if (_notification.Duration != -1)
				{
					timer += Time.deltaTime;
					if (timer > _notification.Duration)
					{
						break;
					}
				}

				yield return 0;
			}
		}

		protected IEnumerator<float> Hide_Sequence()
		{
			if (_hide != null)
			{
				_hide.Invoke();
			}

			yield return _view.Hide_Coroutine();

			// Cleared only after the view's hide completes; when ForceHide kills this sequence
			// first, the notification stays set.
			_notification = null;
		}
	}
}

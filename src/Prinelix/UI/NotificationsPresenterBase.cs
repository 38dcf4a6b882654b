/*
 * Queues one player's notifications and shows them one at a time through a single reused
 * presenter. Matching events are pushed onto a stack, so the newest entry shows next. Notify
 * starts Notify_Sequence only when none is running and notifications are not suspended. Each
 * popped notification is shown, hidden, and then finished unless it was interrupted. Freeze events
 * suspend, which kills the sequence and force-hides the presenter; unfreeze events resume.
 */
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities;
using MEC;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public abstract class NotificationsPresenterBase<TNotification, TNotificationEvent, TNotificationPresenter> : ControllerBase, INeedPlayerComponent
	where TNotification : NotificationBase
	where TNotificationEvent : NewNotificationEvent<TNotification>
	where TNotificationPresenter : MonoBehaviour, INotificationPresenter<TNotification>
	{
		[SerializeField] private NotificationsViewAdapterBase _view = null;
		[SerializeField] private TNotificationPresenter _notificationPrefab = null;

		private Stack<TNotification> _notifications = new Stack<TNotification>();
		private TNotificationPresenter _notificationPresenter = null;
		private CoroutineHandle _notifyingSequence;
		private TNotification _currentNotification = null;
		private bool _notifying = false;
		private bool _suspended = false;

		public IPlayer Player
		{
			get { return _player; }
		}
		private IPlayer _player;

		public void SetPlayer(IPlayer player)
		{
			_player = player;
		}

		private void Start()
		{
			// The view must be set before the presenter is created, because the presenter is
			// parented under the view's container.
			SetView(_view);
			CreateNotificationPresenter();
			EventManager.AddListener<TNotificationEvent>(EventManager_NewNotificationEvent);
			EventManager.AddListener<FreezeNotificationsEvent>(EventManager_FreezeNotifications);
		}

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as NotificationsViewAdapterBase;
			if (_view == null)
			{
				Debug.LogError(string.Format("{0}:: No view component assigned!", GetType()));
				_view = NullNotificationsViewAdapter.Instance;
			}
		}

		private void OnDestroy()
		{
			EventManager.RemoveListener<TNotificationEvent>(EventManager_NewNotificationEvent);
			EventManager.RemoveListener<FreezeNotificationsEvent>(EventManager_FreezeNotifications);
		}

		private void CreateNotificationPresenter()
		{
			if (_notificationPresenter != null)
			{
				return;
			}

			_notificationPresenter = Instantiate(_notificationPrefab);
			_notificationPresenter.transform.SetParent(_view.NotificationsContainer.Transform, false);
		}

		private void EventManager_NewNotificationEvent(TNotificationEvent e)
		{
			// Notifications whose PlayerId differs from this player's id are ignored. The id is 0
			// when BravaNia.IsNullOrDestroyed(_player) is true.
			var playerId = !BravaNia.IsNullOrDestroyed(_player) ? _player.Id : 0;

			if (e.Notification.PlayerId != playerId)
			{
				return;
			}

			NewNotification(e.Notification);
		}

		private void EventManager_FreezeNotifications(FreezeNotificationsEvent e)
		{
			if (e.Freeze)
			{
				SuspendNotifications();
			}
			else
			{
				ResumeNotifications();
			}
		}

		public void NewNotification(TNotification notification)
		{
			// While suspended, only notifications with SurviveSuspension are queued, and they show
			// after resume.
			if (_suspended && !notification.SurviveSuspension)
			{
				return;
			}

			// Immediate priority shows only when nothing is current and notifications are not
			// suspended. Otherwise it is dropped, not queued.
			if ((_suspended || _currentNotification != null) && notification.Priority == NotificationPriority.Immediate)
			{
				return;
			}

			if (_currentNotification != null)
			{
				// A lower-priority arrival waits on the stack and shows right after the current
				// notification ends.
				if (_currentNotification.Priority > notification.Priority)
				{
					_notifications.Push(notification);
				}
				else
				{
					// Equal or higher priority takes over. A current notification above Normal is
					// marked interrupted and pushed under the new one, so it replays after it. A
					// Normal or lower one is disposed, which ends its show loop, and its Finish
					// still runs.
					if (_currentNotification.Priority > NotificationPriority.Normal)
					{
						_currentNotification.Interrupted = true;
						_notifications.Push(_currentNotification);
					}
					else
					{
						_currentNotification.Dispose();
					}

					_notifications.Push(notification);
				}
			}
			else
			{
				_notifications.Push(notification);
			}

			// If a sequence is already running, this does nothing; the running loop pops the new
			// entry.
			Notify();
		}

		private void SuspendNotifications()
		{
			_suspended = true;

			// Killing the sequence stops it mid-show, so the current notification must be settled
			// here instead of by the loop.
			Timing.KillCoroutines(_notifyingSequence);

			if (_currentNotification != null)
			{
				// An interrupted notification is already back on the stack; otherwise keep it for
				// replay if it survives suspension, or end it so its listeners still run.
				if (!_currentNotification.Interrupted)
				{
					if (_currentNotification.SurviveSuspension && !_currentNotification.Disposed)
					{
						_notifications.Push(_currentNotification);
					}
					else
					{
						_currentNotification.Finish();
					}
				}

				_currentNotification = null;
				_notificationPresenter.ForceHide();
			}

			_notifying = false;
		}

		public void ResumeNotifications()
		{
			_suspended = false;
			Notify();
		}

		private void Notify()
		{
			if (_notifications.Count > 0 && _notifying == false && _suspended == false)
			{
				_notifyingSequence = Timing.RunCoroutine(Notify_Sequence());
			}
		}

		private IEnumerator<float> Notify_Sequence()
		{
			_notifying = true;

			while (_notifications.Count > 0)
			{
				_currentNotification = _notifications.Pop();
				// Reset because a resumed notification was pushed back with Interrupted still set.
				_currentNotification.Interrupted = false;

				if (!_currentNotification.Disposed)
				{
					_notificationPresenter.Initialize(_currentNotification);
					yield return _notificationPresenter.Show_Yieldable();
					yield return _notificationPresenter.Hide_Yieldable();
				}

				// An interrupted notification is back on the stack, so it finishes only once it is
				// shown again to the end.
				if (!_currentNotification.Interrupted)
				{
					_currentNotification.Finish();
				}
			}

			_currentNotification = null;
			_notifying = false;
		}
	}
}

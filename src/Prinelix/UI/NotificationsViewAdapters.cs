/*
 * Container views for the notification presenters. One fallback logs an error and returns the null
 * transform adapter; four concrete adapters each expose one serialized container transform.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public abstract class NotificationsViewAdapterBase : ViewAdapterBase
	{
		public abstract ITransformViewAdapter NotificationsContainer { get; }
	}

	public class NullNotificationsViewAdapter : NotificationsViewAdapterBase
	{
		public static NullNotificationsViewAdapter Instance
		{
			get { return _Instance; }
		}
		private static NullNotificationsViewAdapter _Instance = new NullNotificationsViewAdapter();

		public override ITransformViewAdapter NotificationsContainer
		{
			get
			{
				// Logs on every read. The queueing presenter reads this when parenting its
				// presenter in Start, so a missing view is reported there.
				Debug.LogError("NullNotificationsViewAdapter::NotificationsContainer:: Not implemented.");

				return NullTransformViewAdapter.Instance;
			}
		}
	}

	/// <summary>
	/// The four U-prefixed adapters are identical apart from their type names, so each presenter
	/// type can reference its own view component type.
	/// </summary>
	public class UChecklistNotificationsViewAdapter : NotificationsViewAdapterBase
	{
		[SerializeField] private TransformViewAdapter _notificationsContainer = null;

		public override ITransformViewAdapter NotificationsContainer
		{
			get { return _notificationsContainer; }
		}
	}

	public class UDayNotificationsViewAdapter : NotificationsViewAdapterBase
	{
		[SerializeField] private TransformViewAdapter _notificationsContainer = null;

		public override ITransformViewAdapter NotificationsContainer
		{
			get { return _notificationsContainer; }
		}
	}

	public class UGeneralNotificationsViewAdapter : NotificationsViewAdapterBase
	{
		[SerializeField] private TransformViewAdapter _notificationsContainer = null;

		public override ITransformViewAdapter NotificationsContainer
		{
			get { return _notificationsContainer; }
		}
	}

	public class USkillNotificationsViewAdapter : NotificationsViewAdapterBase
	{
		[SerializeField] private TransformViewAdapter _notificationsContainer = null;

		public override ITransformViewAdapter NotificationsContainer
		{
			get { return _notificationsContainer; }
		}
	}
}

/*
 * Base for notification views that toggles a serialized root object around the base show and hide.
 * Also holds a fallback adapter that logs an error and returns the null label adapter for each
 * label.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public abstract class NotificationViewAdapterBase : ViewAdapterBase
	{
		public abstract ILabelViewAdapter TitleLabel { get; }
		public abstract ILabelViewAdapter MessageLabel { get; }

		[SerializeField] private GameObject _notificationGameObject = null;

		public abstract float Hide_Coroutine();

		public override void Show()
		{
			// The active-state checks skip SetActive when the object is already in the wanted
			// state.
			if (_notificationGameObject.activeSelf == false)
			{
				_notificationGameObject.SetActive(true);
			}

			base.Show();
		}

		public override void Hide()
		{
			if (_notificationGameObject.activeSelf)
			{
				_notificationGameObject.SetActive(false);
			}

			base.Hide();
		}
	}

	public class NullNotificationViewAdapter : NotificationViewAdapterBase
	{
		public static NullNotificationViewAdapter Instance
		{
			get { return _Instance; }
		}
		private static NullNotificationViewAdapter _Instance = new NullNotificationViewAdapter();

		public override ILabelViewAdapter TitleLabel
		{
			get
			{
				Debug.LogError("NullNotificationViewAdapter::TitleLabel:: Not implemented!");

				return NullLabelViewAdapter.Instance;
			}
		}
		public override ILabelViewAdapter MessageLabel
		{
			get
			{
				Debug.LogError("NullNotificationViewAdapter::MessageLabel:: Not implemented!");

				return NullLabelViewAdapter.Instance;
			}
		}

		public override float Hide_Coroutine()
		{
			// Returns 0 instead of a WaitUntilDone value, so no hide animation is awaited.
			return 0;
		}
	}
}

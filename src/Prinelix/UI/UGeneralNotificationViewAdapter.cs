/*
 * General notification view whose hide coroutine plays the Close animator state, waits a fixed
 * 0.75 seconds, then deactivates through the base Hide. The WaitUntilDone value lets the
 * presenter's hide sequence block until then.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
	public class UGeneralNotificationViewAdapter : NotificationViewAdapterBase
	{
		public override ILabelViewAdapter TitleLabel { get { return _titleLabel; } }
		[SerializeField] private TMPLabelViewAdapter _titleLabel = null;

		public override ILabelViewAdapter MessageLabel { get { return _messageLabel; } }
		[SerializeField] private TMPLabelViewAdapter _messageLabel = null;

		[SerializeField] private Animator _animator = null;

		private CoroutineHandle _hideSequence;

		private void OnDestroy()
		{
			Timing.KillCoroutines(_hideSequence);
		}

		public override float Hide_Coroutine()
		{
			_hideSequence = Timing.RunCoroutine(Hide_Sequence());

			return Timing.WaitUntilDone(_hideSequence);
		}

		private IEnumerator<float> Hide_Sequence()
		{
			var closePropertyId = Animator.StringToHash("Close");
			_animator.Play(closePropertyId);

			// The wait is fixed instead of being read from the animator state length, as
			// ChecklistView does.
			yield return Timing.WaitForSeconds(0.75f);

			Hide();
		}
	}
}

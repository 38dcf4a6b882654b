/*
 * Checklist row view that sets its description text and, on completion, plays the Check animator
 * state. It reports busy until that state's length has elapsed, and ChecklistView waits on this
 * before closing.
 */
using System.Collections.Generic;
using Prinelix.Utilities;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
	public class UChecklistElementView : ChecklistElementViewBase
	{
		public override bool IsBusy { get { return _animating; } }

		[SerializeField] private TMPLabelViewAdapter _descriptionLabel = null;
		[SerializeField] private Animator _checkBoxAnimator = null;
		private bool _animating = false;
		private CoroutineHandle _completeSequence;

		private void OnDestroy()
		{
			Timing.KillCoroutines(_completeSequence);
		}

		public override void SetDescription(string description)
		{
			_descriptionLabel.Text = description;
		}

		public override void SetComplete()
		{
			// Set before the coroutine starts, so IsBusy is true immediately, even before the
			// coroutine's first step.
			_animating = true;
			_completeSequence = Timing.RunCoroutine(Complete_Sequence());
		}

		private IEnumerator<float> Complete_Sequence()
		{
			// Waits one frame before animating; IsBusy is already true during that frame.
			yield return float.NegativeInfinity;

			_animating = true;

			var checkPropertyId = Animator.StringToHash("Check");
			_checkBoxAnimator.Play(checkPropertyId);
			_checkBoxAnimator.Update(0f);

			// Update(0) applies Play before the length is read; Abs keeps the wait
			// non-negative.
			var checkAnimationStateLength = Mathf.Abs(_checkBoxAnimator.GetCurrentAnimatorStateInfo(0).length);
			yield return Timing.WaitForSeconds(checkAnimationStateLength);

			// Cleared only when the wait finishes; if the coroutine is killed first, IsBusy stays
			// true.
			_animating = false;
		}
	}
}

/*
 * Checklist notification view that creates element rows under a container. On hide it waits until
 * no row is busy, plays the Close animator state, waits for that state's length, and then hides
 * and destroys the rows. Hide_Coroutine returns an MEC wait value, so the presenter's hide
 * sequence blocks until this sequence ends. The handle is killed on destroy.
 */
using System.Collections.Generic;
using Prinelix.Utilities;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
	public class ChecklistView : NotificationViewAdapterBase
	{
		public override ILabelViewAdapter TitleLabel { get { return _titleLabel; } }
		[SerializeField] private TMPLabelViewAdapter _titleLabel = null;

		public override ILabelViewAdapter MessageLabel { get { return _messageLabel; } }
		[SerializeField] private TMPLabelViewAdapter _messageLabel = null;

		[SerializeField] private ChecklistElementController _checklistElementPrefab = null;
		[SerializeField] private Transform _checklistElementContainer = null;
		[SerializeField] private Animator _animator = null;

		private CoroutineHandle _hideSequence;

		private void OnDestroy()
		{
			Timing.KillCoroutines(_hideSequence);
		}

		public ChecklistElementController CreateChecklistElement()
		{
			var element = Instantiate(_checklistElementPrefab);
			// Passing false keeps the prefab's local layout instead of its world position.
			element.transform.SetParent(_checklistElementContainer, false);

			return element;
		}

		private void DestroyChecklistElements()
		{
			for (int i = 0; i < _checklistElementContainer.childCount; i++)
			{
				_checklistElementContainer.GetChild(i).gameObject.Destroy();
			}
		}

		public override void Show()
		{
			// Hide if empty
			_messageLabel.gameObject.SetActive(!string.IsNullOrEmpty(_messageLabel.Text));
			base.Show();
		}

		public override void Hide()
		{
			// The base hide deactivates the notification object first; destroying the rows
			// afterwards leaves the container empty for the next Initialize.
			base.Hide();

			DestroyChecklistElements();
		}

		public override float Hide_Coroutine()
		{
			_hideSequence = Timing.RunCoroutine(Hide_Sequence());

			return Timing.WaitUntilDone(_hideSequence);
		}

		private IEnumerator<float> Hide_Sequence()
		{
			var checklistElementControllers = _checklistElementContainer.GetComponentsInChildren<ChecklistElementController>();
			// Polls once per frame. A null or empty array counts as not busy, because the loop
			// bound is null or 0, so the close starts at once.
			while (ChecklistElementViewIsBusyPredicate(checklistElementControllers))
			{
				yield return float.NegativeInfinity;
			}

			var closePropertyId = Animator.StringToHash("Close");
			_animator.Play(closePropertyId);
			// Play takes effect on the next animator update, so wait one frame before reading.
			yield return float.NegativeInfinity;

			// Read one frame after Play, once Close has taken over; Abs keeps it
			// non-negative.
			var closeAnimatonStateLength = Mathf.Abs(_animator.GetCurrentAnimatorStateInfo(0).length);
			yield return Timing.WaitForSeconds(closeAnimatonStateLength);

			Hide();
		}

		private bool ChecklistElementViewIsBusyPredicate(ChecklistElementController[] checklistElements)
		{
			for (int i = 0; i < checklistElements?.Length; i++)
			{
				if (checklistElements[i].View.IsBusy)
				{
					return true;
				}
			}

			return false;
		}
	}
}

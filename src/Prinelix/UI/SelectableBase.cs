/*
 * Drives an Animator with the trigger names from a UnityEngine.UI AnimationTriggers set. Select
 * and Deselect store the Highlighted or Normal state and fire its trigger.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class SelectableBase : MonoBehaviour
	{
		[SerializeField]
		private AnimationTriggers _animationTriggers = new AnimationTriggers();

		private Animator _animator;
		/// <summary>
		/// Looks up the Animator on first use and caches it.
		/// </summary>
		protected Animator Animator
		{
			get
			{
				if (_animator == null)
				{
					_animator = GetComponent<Animator>();
				}
				return _animator;
			}
		}

		private SelectionState _state;

		public void Select()
		{
			_state = SelectionState.Highlighted;
			DoStateTransition(_state);
		}

		public void Deselect()
		{
			_state = SelectionState.Normal;
			DoStateTransition(_state);
		}

		/// <summary>
		/// An unlisted state maps to an empty trigger name, which TriggerAnimation ignores.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state)
		{
			string triggername;
			switch (state)
			{
				case SelectionState.Normal:
					triggername = _animationTriggers.normalTrigger;
					break;
				case SelectionState.Highlighted:
					triggername = _animationTriggers.highlightedTrigger;
					break;
				case SelectionState.Pressed:
					triggername = _animationTriggers.pressedTrigger;
					break;
				case SelectionState.Disabled:
					triggername = _animationTriggers.disabledTrigger;
					break;
				default:
					triggername = string.Empty;
					break;
			}

			// On an inactive object the state is still stored, but no trigger fires.
			if (!gameObject.activeInHierarchy)
				return;

			TriggerAnimation(triggername);
		}

		private void TriggerAnimation(string triggername)
		{
			if (string.IsNullOrEmpty(triggername))
				return;

			// Resets all four triggers first, so only the new trigger is left pending.
			Animator.ResetTrigger(_animationTriggers.normalTrigger);
			Animator.ResetTrigger(_animationTriggers.pressedTrigger);
			Animator.ResetTrigger(_animationTriggers.highlightedTrigger);
			Animator.ResetTrigger(_animationTriggers.disabledTrigger);

			Animator.SetTrigger(triggername);
		}
	}
}

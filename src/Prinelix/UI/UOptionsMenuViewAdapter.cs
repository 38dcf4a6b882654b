/*
 * Unity view for the options menu. It exposes the section buttons and scrollbar to its base class,
 * shows and hides the panel object, creates category headers under a panel's container, and
 * cross-fades a tooltip label. SetInput forwards the player to the base class and then applies it
 * to every Selectable below this object, inactive ones included. A tooltip change fades the
 * current text out over a time proportional to its alpha. For a non-empty tooltip it then swaps
 * the text and fades in over 0.15 s. Both fades ignore time scale, so they run even when
 * Time.timeScale is 0.
 */
using System.Collections.Generic;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	using Player = global::Rewired.Player;
	public class UOptionsMenuViewAdapter : OptionsMenuViewAdapterBase
	{
		[SerializeField] private GameObject _optionsMenuPanel = null;
		[SerializeField] private UScrollbarViewAdapter _scrollBar = null;
		
		[SerializeField] private UButtonViewAdapter _generalButton = null;
		[SerializeField] private UButtonViewAdapter _graphicsButton = null;
		[SerializeField] private UButtonViewAdapter _audioButton = null;
		[SerializeField] private UButtonViewAdapter _inputButton = null;
		[SerializeField] private UButtonViewAdapter _aboutButton = null;
		[SerializeField] private UButtonViewAdapter _backButton = null;
		[SerializeField] private UButtonViewAdapter _applyButton = null;

		[SerializeField] private TMPOptionCategoryHeader _optionCategoryHeaderPrefab = null;
		
		[SerializeField] private UCanvasGroupViewAdapter _tooltipCanvasGroup = null;
		[SerializeField] private TMPLabelViewAdapter _tooltipLabel = null;
		private string _tooltip = null;

		private List<IOptionCategoryHeader> _optionCategoryHeaders = new List<IOptionCategoryHeader>();

		public override IScrollbarViewAdapter Scrollbar { get { return _scrollBar; } }
		public override IButtonViewAdapter GeneralButton { get { return _generalButton; } }
		public override IButtonViewAdapter GraphicsButton { get { return _graphicsButton; } }
		public override IButtonViewAdapter AudioButton { get { return _audioButton; } }
		public override IButtonViewAdapter InputButton { get { return _inputButton; } }
		public override IButtonViewAdapter AboutButton { get { return _aboutButton; } }
		public override IButtonViewAdapter BackButton { get { return _backButton; } }
		public override IButtonViewAdapter ApplyButton { get { return _applyButton; } }


		#region Interface

		public override void SetInput(Player input)
		{
			base.SetInput(input);

			// Input is read after the base call. When it is null, nothing is applied to the child
			// selectables.
			if (Input == null)
			{
				return;
			}

			// Passing true includes inactive children, so panels hidden at this moment also
			// receive the input settings.
			var elements = transform.GetComponentsInChildren<Selectable>(true);
			elements.SetUserInterfaceFromInput(Input);
		}

		public override IButtonViewAdapter GetFirstButton()
		{
			// IsNullOrDestroyed also treats a destroyed Unity object as missing, in which case the
			// General button becomes the first selection.
			if (CurrentPanelButton.IsNullOrDestroyed())
			{
				return _generalButton;
			}
			else
			{
				return CurrentPanelButton;
			}
		}

		#endregion


		#region Unity Methods

		private void Awake()
		{
			Visible = _optionsMenuPanel.activeSelf;
			// Clearing here makes the tooltip start empty and fully transparent.
			ClearTooltip();
		}
		#endregion


		#region Overrides
		public override void Show()
		{
			// Show resets the tooltip before activating the panel, so stale text never appears on
			// reopening.
			ClearTooltip();
			_optionsMenuPanel.gameObject.SetActive(true);
			base.Show();
		}

		public override void Hide()
		{
			_optionsMenuPanel.gameObject.SetActive(false);
			base.Hide();
		}
		#endregion

		#region Interface

		public override IOptionCategoryHeader CreateOptionCategoryHeader(IOptionPanel panel)
		{
			var option = Instantiate(_optionCategoryHeaderPrefab);
			option.transform.SetParent(panel.GetCategoriesContainer(), false);

			return option;
		}

		public override void DestroyOptionCategoryHeaders()
		{
			var optionCategoryHeaderCount = _optionCategoryHeaders.Count;
			for (int i = 0; i < optionCategoryHeaderCount; i++)
			{
				BravaNia.Destroy(_optionCategoryHeaders[i].transform.gameObject);
			}

			_optionCategoryHeaders.Clear();
		}
		#endregion

		private void ClearTooltip()
		{
			// This stops any running tooltip fade before the label is blanked and the alpha set to
			// 0.
			LeanTween.cancel(gameObject);
			_tooltipLabel.Text = string.Empty;
			_tooltipCanvasGroup.Alpha = 0.0f;
		}

		public override void SetTooltip(string tooltip)
		{
			_tooltip = tooltip;
			// Cancelling also drops a pending FadeTooltipIn, so only the newest tooltip is shown
			// after rapid changes.
			LeanTween.cancel(gameObject);

			FadeTooltipOut();
		}


		#region Tweens

		private void FadeTooltipOut()
		{
			var currentAlpha = _tooltipCanvasGroup.Alpha;

			// The duration scales with the current alpha: from 1 it takes 0.15 s, from 0.4 it
			// takes 0.06 s, and from 0 it finishes at once, going straight to the fade-in.
			var result = LeanTween.value(gameObject, FadeCallback, currentAlpha, 0.0f, currentAlpha * 0.15f);
			result.setIgnoreTimeScale(true);

			// A null or empty tooltip only fades out, and the old text stays on the now invisible
			// label.
			if (!string.IsNullOrEmpty(_tooltip))
			{
				result.setOnComplete(FadeTooltipIn);
			}
		}

		private void FadeTooltipIn()
		{
			// The text is swapped while the label is at alpha 0, so the change is never visible
			// mid-fade.
			_tooltipLabel.Text = _tooltip;

			var result = LeanTween.value(gameObject, FadeCallback, 0.0f, 1.0f, 0.15f);
			result.setIgnoreTimeScale(true);
		}

		private void FadeCallback(float fade)
		{
			_tooltipCanvasGroup.Alpha = fade;
		}
		#endregion
	}
}

/*
 * Game over view that shows or hides a panel and exposes three labels to the presenter. In Awake
 * it hands itself to GameOverPresenter, which needs the view before its own Start hides it. Show
 * and Hide act only when the panel's active state changes, so the base call runs once per
 * transition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using UI = Prinelix.UI;
using Prinelix.UI;
using Prinelix;
using Prinelix.Utilities;

namespace Prinelix
{
	public class UGameOverViewAdapter : ViewAdapterBase, IGameOverView
	{
		[SerializeField] GameOverPresenter _presenter;

		[SerializeField] GameObject _gameOverPanel = null;
		[SerializeField] TMPLabelViewAdapter _causeOfDeathLabel = null;
		[SerializeField] TMPLabelViewAdapter _daysSurvivedLabel = null;
		[SerializeField] TMPLabelViewAdapter _permadeathLabel = null;

		public ILabelViewAdapter CauseOfDeathLabel => _causeOfDeathLabel;
		public ILabelViewAdapter DaysSurvivedLabel => _daysSurvivedLabel;
		public ILabelViewAdapter PermadeathLabel => _permadeathLabel;

		private void Awake()
		{
			// Does nothing when no presenter is assigned, leaving that presenter without a view.
			_presenter?.Initialize(this);
		}

		public override void Show()
		{
			if (!_gameOverPanel.activeSelf)
			{
				_gameOverPanel.SetActive(true);
				base.Show();
			}
		}

		public override void Hide()
		{
			if (_gameOverPanel.activeSelf)
			{
				_gameOverPanel.SetActive(false);
				base.Hide();
			}
		}
	}
}

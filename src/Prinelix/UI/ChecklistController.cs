/*
 * Fills a checklist notification view: a missing or empty title falls back to a default text, and
 * one element row is created for each objective.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
	public class ChecklistController : NotificationPresenterBase<ChecklistNotification, ChecklistView>
	{
		private readonly string CHECKLIST_TITLE_DEFAULT = "New Objectives!";

		public override void Initialize(ChecklistNotification notification)
		{
			base.Initialize(notification);

			// Runs after base.Initialize has already written Title into this same label, so it
			// overwrites that text with the fallback-aware one.
			View.TitleLabel.Text = string.IsNullOrEmpty(notification.Title) ? CHECKLIST_TITLE_DEFAULT : notification.Title;
			CreateChecklistElements(notification.Objectives);
		}

		private void CreateChecklistElements(IEnumerable<ObjectiveBase> objectives)
		{
			foreach (var objective in objectives)
			{
				var checklistElement = View.CreateChecklistElement();
				checklistElement.Initialize(objective);
			}
		}
	}
}

/*
 * Runs the game over screen when a GameOverEvent arrives. The view is injected through Initialize,
 * which must happen before Start because Start hides it. After five seconds the coroutine switches
 * input to UI for the first player, fades out, fills the view's labels with the localized cause of
 * death and days survived, shows the permadeath note when it applies, fades in and waits for any
 * key. It then deletes the save if permadeath applied and returns to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using MEC;
using Rewired;
using Renmelia;

using AService = Prinelix.AccountServices.GAccountService;
using Prinelix.Utilities;
using Prinelix.UI;
using Prinelix.Events;
using Prinelix;
using Prinelix.Language;

namespace Prinelix
{
	public class GameOverPresenter : MonoBehaviour
	{
		IGameOverView _view;
		IInputProvider _input;

		void Awake()
		{
			_input = new UnityInputAdapter();
		}

		private void Start()
		{
			// Needs _view already set by Initialize, which UGameOverViewAdapter calls from its
			// Awake.
			_view.Hide();
			EventManager.AddListener<GameOverEvent>(EventManager_GameOverEvent);
		}

		public void Initialize(IGameOverView view)
		{
			_view = view;
		}

		private void OnDestroy()
		{
			EventManager.RemoveListener<GameOverEvent>(EventManager_GameOverEvent);
		}

		private void EventManager_GameOverEvent(GameOverEvent e)
		{
			// SelectMany is lazy, so the status effect names are read when the coroutine localizes
			// them, after the waits.
			var effects = e.Causes.SelectMany(eff => eff.StatusEffects);

			Timing.RunCoroutine(GameOver_Sequence(effects));
		}

		private IEnumerator<float> GameOver_Sequence(IEnumerable<string> causesOfDeath)
		{
			yield return Timing.WaitForSeconds(5);

			// Disables interaction maps for all players, then enables UI maps only for player 0,
			// so only that player can dismiss the screen.
			RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, (int)RewiredActionCategory.INTERACTION);
			RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), true, (int)RewiredActionCategory.UI);

			yield return Singleton<UI.Fader>.Instance.FadeOut_Async(1);

			// Joins the localized effect names with ", "; an empty result selects the plain "you
			// died" text below.
			string causeOfDeath = causesOfDeath.LocalizeMany(Localization.GetLanguageHandler(), ", ");

			if (!string.IsNullOrEmpty(causeOfDeath))
			{
				_view.CauseOfDeathLabel.Text = Localization.GetLanguageHandler()
					.Localize("GAME_OVER_SCREEN_LABEL_YOU_DIED_FROM_DESC", causeOfDeath).Format();
			}
			else
			{
				_view
					.CauseOfDeathLabel.Text = Localization
					.GetLanguageHandler().Localize("GAME_OVER_SCREEN_LABEL_YOU_DIED");
			}
			var stats = AService.Get().LocalUser.UserStats;
			int days = stats.SessionStats.DaysSurvived;

			// Picks the singular key only for exactly one day; 0 or 3 days use the plural key,
			// each formatted with the number.
			string day_word = days == 1 ? "GAME_OVER_SCREEN_DAY" : "GAME_OVER_SCREEN_DAYS";

			string survived = Localization.GetLanguageHandler()
				.Localize("GAME_OVER_SCREEN_LABEL_YOU_SURVIVED_DAYS_DESC");
			// The survived template is filled with the localized day phrase, for example the
			// plural key with "3".
			survived = string.Format(survived, Localization.GetLanguageHandler().Localize(day_word, days.ToString()));

			_view.DaysSurvivedLabel.Text = survived;

			// Permadeath counts only when it is switched on and this game is the master.
			bool permadeath = Options.CustomSettings.Permadeath == EGamePermadeathMode.On && Game.Mode.IsMaster();
			_view.PermadeathLabel.transform.gameObject.SetActive(permadeath);

			_view.Show();
			yield return Singleton<UI.Fader>.Instance.FadeIn_Async(1);

			// Polls once per frame until any key is pressed.
			while (!_input.AnyKey)
				yield return 0;

			// The save is deleted only after the player has dismissed the screen.
			if (permadeath)
				SaveManager.DeleteSaveFile(Game.Mode);

			Object.FindObjectOfType<UI.MainMenuPresenter>()?.QuitToMenu(3f);
		}
		/// <summary>
		/// Appends each effect followed by ", ", or "." after the last effect of an entry; one
		/// entry with a and b gives "a, b.", and an empty list gives an empty string.
		/// </summary>
		private string FormatEffects(IList<PlayerDeathEventData> deathsEventData)
		{
			string summary = string.Empty;

			for (int k = 0; k < deathsEventData.Count; k++)
			{
				var data = deathsEventData[k];
				for (int i = 0; i < data.StatusEffects.Count; i++)
				{
					var effect = data.StatusEffects[i];
					summary += effect + ((i == data.StatusEffects.Count - 1) ? "." : ", ");
				}
			}

			return summary;
		}
	}
}

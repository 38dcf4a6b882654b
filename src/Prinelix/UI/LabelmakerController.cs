/*
 * Lets a player rename an object through an input dialogue. Show takes over the player's input and
 * opens the dialogue prefilled with the object's localized name in upper case, and every edit
 * updates _renamed. Accept, or Enter in the field, runs ReplicatedRename: in multiplayer it posts
 * a message to peers, and then it renames locally and hides. RenameAction holds the rule shared
 * with peers: it ignores trimmed text that is empty or equal, ignoring case, to the current
 * localized name.
 */
using Prinelix.Language;
using Prinelix.Utilities;
using Renmelia;
using System;
using UnityEngine;

namespace Prinelix.UI
{
	public class LabelmakerController : ControllerBase, INeedPlayerComponent
	{
		public IPlayer Player { get { return _player; } }
	
		private IPlayer _player;
		private DialogueBoxViewAdapter _dialogue;
		private BaseObject _currentObject;
		private string _renamed;

		public override void SetView(ViewAdapterBase view)
		{
		}

		public void SetPlayer(IPlayer player)
		{
			_player = player;
		}

		public void Show(IBase obj)
		{
			_currentObject = obj as BaseObject;
			// The as-cast turns any non-BaseObject into null, which this check refuses.
			if (_currentObject.IsNullOrDestroyed() || MainMenuPresenter.Instance.IsGamePaused)
			{
				return;
			}

			// Other players' maps are disabled here and restored in Hide, and category 16 takes
			// the place of 0.
			_player.Input.DisableMaps(_player.Input.GetOtherPlayers());
			_player.Input.SetAndCacheMapsEnabled(true, 16);
			_player.Input.SetAndCacheMapsEnabled(false, 0);
			_player.Input.SetCursorEnabled(true);

			_dialogue = DialogueBox.Show(_player.Input, "LABELMAKER_DB_TITLE", string.Empty, DialogueButton.OkCancel, DialogueIcon.None, DialogueType.Input);
			_dialogue.InputField.CharacterLimit = 20;
			_dialogue.InputField.Text = Localization.GetLanguageHandler().LocalizeMany(_currentObject.DisplayName, ' ').ToUpper();
			_dialogue.InputField.ValueChanged += DialogueInputField_ValueChanged;
			_dialogue.InputField.KeyDown += DialogueInputField_KeyDown;
			_dialogue.Accept += ReplicatedRename;
			_dialogue.Decline += Hide;

			// Seeded with the prefilled text, so accepting it unchanged makes RenameAction find it
			// equal and skip the rename.
			_renamed = _dialogue.InputField.Text;
		}

		public void Hide()
		{
			if (_dialogue != null)
			{
				_dialogue.InputField.ValueChanged -= DialogueInputField_ValueChanged;
				_dialogue.InputField.KeyDown -= DialogueInputField_KeyDown;
				_dialogue.Destroy();
			}

			_player.Input.RestoreMapsEnabled(_player.Input.GetOtherPlayers());
			_player.Input.SetAndCacheMapsEnabled(false, 16);
			_player.Input.SetAndCacheMapsEnabled(true, 0);
			_player.Input.SetCursorEnabled(false);
			_player.PlayerUI.Refresh(RefreshUIMode.Refresh);
		}

		private void DialogueInputField_ValueChanged(string value)
		{
			// Each edit is forced to upper case, and _renamed is read back from the field after
			// that.
			_dialogue.InputField.Text = value.ToUpper();
			_renamed = _dialogue.InputField.Text;
		}

		private void DialogueInputField_KeyDown(string value)
		{
			// Checks Return through UnityEngine.Input on each key down in the field.
			if (Input.GetKey(KeyCode.Return))
			{
				ReplicatedRename();
			}
		}

		private void Rename()
		{
			RenameAction(_currentObject, _renamed);
			Hide();
		}

		public static void RenameAction(BaseObject currentObject, string renamed)
		{
			if (currentObject == null)
			{
				return;
			}

			renamed = renamed.Trim();
			// Example: an object named "Crate" whose name localizes to "CRATE", given the input "
			// crate ", trims to "crate", which matches ignoring case, so the name stays as it is.
			if (!string.IsNullOrEmpty(renamed) && !Localization.GetLanguageHandler().LocalizeMany(currentObject.DisplayName, ' ').ToUpper().Equals(renamed, StringComparison.InvariantCultureIgnoreCase))
			{
				currentObject.DisplayName = renamed;
			}
		}

		public void ReplicatedRename()
		{
			// Peers get the message, and the local side applies the rename directly through
			// Rename.
			if (Game.Mode.IsMultiplayer())
			{
				var msg = new ReplicateRename()
				{
					BaseObject = _currentObject,
					Renamed = _renamed
				};
				msg.Post();
			}

			Rename();
		}

		public class ReplicateRename : MultiplayerMessage
		{
			[Replicate]
			public SaveablePrefab BaseObject;
			[Replicate]
			public string Renamed;

			public override void OnPeer()
			{
				// The receiving peer casts the replicated prefab back to BaseObject and skips the
				// rename when that gives null.
				var bObject = (BaseObject)BaseObject;

				if (bObject != null)
				{
					RenameAction(bObject, Renamed);
				}
			}
		}
	}
}

/*
 * Drives the map editor's save menu. Initialize binds a view adapter, wires its buttons and starts
 * hidden. Show and Hide swap which of two Rewired controller map categories is enabled for player
 * 0, and Show fills the text fields from CurrentMap. Saving first checks that name and description
 * are non-blank and that the map id is not a default map. It then asks for confirmation if the id
 * is already a user map, and finally SaveMap captures terrain heights and placed objects into
 * CurrentMap and writes it. CurrentMap must be set before Show or saving.
 */
using Prinelix.AccountServices;
using Prinelix.Language;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using Rewired;
using System;
using System.Linq;
using UnityEngine;

namespace Prinelix.UI.MapEditor
{
	public class MapEditorSaveMenuPresenter : MonoBehaviour
	{
		private IMapEditorSaveMenuViewAdapter _view;

		/// <summary>
		/// Guards OnDestroy so unsubscribing only happens after Initialize has set _view.
		/// </summary>
		private bool _initialized;

		public Map CurrentMap { get; set; }

		// View
		public event EmptyEventHandler ShowView;
		private void View_ShowView()
		{
			ShowView?.Invoke();
		}

		public event EmptyEventHandler HideView;
		private void View_HideView()
		{
			HideView?.Invoke();
		}

		// Saved
		public event EmptyEventHandler Saved;
		protected virtual void OnSaved()
		{
			Saved?.Invoke();
		}

		public void Initialize(IMapEditorSaveMenuViewAdapter view)
		{
			_view = view;
			_view.ShowView += View_ShowView;
			_view.HideView += View_HideView;

			SetControlEvents();

			// Starts closed, which also puts the controller maps into their non-menu state.
			Hide();

			_initialized = true;
		}

		private void OnDestroy()
		{
			if (!_initialized) return;

			// View
			_view.ShowView -= View_ShowView;
			_view.HideView -= View_HideView;

			// Events
			Saved = null;
			ShowView = null;
			HideView = null;

			ClearControlEvents();
		}

		private void SetControlEvents()
		{
			_view.SaveButton.Click += SaveButton_Click;
			_view.BackButton.Click += BackButton_Click;
			_view.NameInputField.ValueChanged += NameInputField_Changed;
		}

		private void ClearControlEvents()
		{
			_view.SaveButton.Click -= SaveButton_Click;
			_view.BackButton.Click -= BackButton_Click;
			_view.NameInputField.ValueChanged -= NameInputField_Changed;
		}

		public void Show()
		{
			var player = ReInput.players.GetPlayer(0);
			// Hide applies the exact reverse of these two calls, so the pair must be kept
			// mirrored.
			player.SetAndCacheMapsEnabled(false, 11);
			player.SetAndCacheMapsEnabled(true, 8);

			// A blank stored value leaves whatever text the field already holds.
			if (!string.IsNullOrWhiteSpace(CurrentMap.EditorData.Name))
				_view.NameInputField.Text = CurrentMap.EditorData.Name;

			if (!string.IsNullOrWhiteSpace(CurrentMap.EditorData.Description))
				_view.DescriptionInputField.Text = CurrentMap.EditorData.Description;

			UpdatePreviewImage();

			_view.Show();
		}

		public void Hide()
		{
			var player = ReInput.players.GetPlayer(0);
			player.SetAndCacheMapsEnabled(true, 11);
			player.SetAndCacheMapsEnabled(false, 8);

			_view.Hide();
		}

		private void UpdatePreviewImage()
		{

		}

		private void SaveButton_Click(object sender)
		{
			// The menu is locked for the whole save flow; each early return below unlocks it only
			// once the user accepts the warning.
			_view.CanvasGroup.Interactable = false;

			if (string.IsNullOrWhiteSpace(_view.NameInputField.Text))
			{
				DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_SORRY_TITLE", "MAP_EDITOR_SAVE_MENU_DB_SAVE_NAME_DESC", DialogueButton.Ok, DialogueIcon.Warning).Accept += () =>
				{
					_view.CanvasGroup.Interactable = true;
				};

				return;
			}

			if (string.IsNullOrWhiteSpace(_view.DescriptionInputField.Text))
			{
				DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_SORRY_TITLE", "MAP_EDITOR_SAVE_MENU_DB_SAVE_DESCRIPTION_DESC", DialogueButton.Ok, DialogueIcon.Warning).Accept += () =>
				{
					_view.CanvasGroup.Interactable = true;
				};

				return;
			}

			// An id matching a default map is reserved and can never be saved over.
			var currentMapData = Maps.DefaultMapList.FirstOrDefault(map => map.EditorData.Id == CurrentMap.EditorData.Id);

			if (currentMapData != null)
			{
				DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_SAVE_TITLE", "MAP_EDITOR_SAVE_MENU_DB_SAVE_RESERVED_DESC", DialogueButton.Ok, DialogueIcon.Warning).Accept += () =>
				{
					_view.CanvasGroup.Interactable = true;
				};

				return;
			}

			OnValidateTextsSucceeded();
		}

		private void OnValidateTextsSucceeded()
		{
			var currentUserMapData = Maps.UserMapList.FirstOrDefault(map => map.EditorData.Id == CurrentMap.EditorData.Id);

			// For an existing user map, Yes overwrites and then unlocks, while No only unlocks.
			if (currentUserMapData != null)
			{
				var dialogueBox = DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_SAVE_TITLE", "MAP_EDITOR_SAVE_MENU_DB_SAVE_EXISTING_DESC", DialogueButton.YesNo);

				dialogueBox.Accept += () =>
				{
					SaveMap();

					_view.CanvasGroup.Interactable = true;
				};

				dialogueBox.Decline += () =>
				{
					_view.CanvasGroup.Interactable = true;
				};
				return;
			}

			SaveMap();

			_view.CanvasGroup.Interactable = true;
		}

		/// <summary>
		/// Shows the given message as an error and unlocks the menu when it is accepted.
		/// </summary>
		private void OnValidateTextsFailed(string message)
		{
			DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_ERROR_TITLE", message, DialogueButton.Ok, DialogueIcon.Warning).Accept += () =>
			{
				_view.CanvasGroup.Interactable = true;
			};
		}

		private void BackButton_Click(object sender)
		{
			Hide();
		}

		private void NameInputField_Changed(string value)
		{

		}

		private void SaveMap()
		{
			// Samples a 257 by 257 height grid from the origin of the generator's terrain.
			CurrentMap.HeightmapData = LE_ZoneTileGenerator.Instance.terrain.terrainData.GetHeights(0, 0, 257, 257);

			var objectData = new JObject();

			// Passing true includes inactive objects. Each object gets its prefab id converted by
			// Prefabs.ConvertPrefabIdToLegacy, a reference id newly generated on every save, and
			// its serialized transform.
			foreach (var leObject in LE_LevelEditorMain.Instance.ObjectDumpContainer.GetComponentsInChildren<LE_Object>(true))
			{
				var toSerialize = new JObject();
				toSerialize.AddField("prefab", Prefabs.ConvertPrefabIdToLegacy(leObject.Id));
				toSerialize.AddField("reference", Renmelia.MiniGuid.New().ToString());

				var transformContainer = JSerializer.Serialize(leObject.transform);

				toSerialize.AddField("Transform", transformContainer);

				objectData.Add(toSerialize);
			}

			CurrentMap.ObjectData = objectData;
			CurrentMap.EditorData.Author = GAccountService.Get().LocalUser.UserInfo.DisplayName;
			CurrentMap.EditorData.Name = _view.NameInputField.Text.Trim();
			CurrentMap.EditorData.Description = _view.DescriptionInputField.Text.Trim();
			// The version is bumped in memory before the write, so it stays bumped even if the
			// save fails.
			CurrentMap.EditorData.VersionNumber++;

			var saveSucceded = false;

			var saveErrorMessage = "";

			// Checked before writing so the failure path can tell a new map from an overwritten
			// one.
			var mapExistedBefore = Maps.UserMapList.Any(map => map.EditorData.Id == CurrentMap.EditorData.Id);

			try
			{
				Maps.SaveMap(CurrentMap, FilePath.LOCAL_MAPS_FOLDER);

				saveSucceded = true;
			}
			catch (Exception e)
			{
				saveSucceded = false;
				saveErrorMessage = e.Message;
			}

			if (saveSucceded)
			{
				OnSaved();
			}
			else
			{
				// On failure a newly created map is deleted before the error is shown.
				if (!mapExistedBefore)
					Maps.DeleteMap(CurrentMap);

				var errorMessage = Localization.GetLanguageHandler().Localize("MAP_EDITOR_SAVE_MENU_DB_ERROR_SAVING_MAP_DESC", saveErrorMessage);

				DialogueBox.Show(ReInput.players.GetPlayer(0), "MAP_EDITOR_SAVE_MENU_DB_ERROR_TITLE", errorMessage, DialogueButton.Ok, DialogueIcon.Warning);
			}

			// Runs after both success and failure; on failure the error dialogue is shown before
			// the menu closes.
			Hide();
		}
	}
}

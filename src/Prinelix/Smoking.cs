/*
 * Counts down a food item's remaining smoking hours by game time, writes progress into the _Smoked
 * shader value of the food's renderers, and marks the food smoked when the count reaches zero.
 * Completion stops spoilage unless the food already spoiled, swaps its name prefix, fires Smoked
 * and raises cooking experience for the recorded chef, or for player 0 when there is none. In
 * multiplayer the completion is also posted to peers, which run the same SetSmoked. Save stores
 * only the remaining hours; Load restores the smoked state without the event or experience.
 */
using UnityEngine;
using UnityEngine.Events;

using Renmelia;

using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

namespace Prinelix
{
	public class Smoking : MonoBehaviour
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		InteractiveObject_FOOD _food;
		public InteractiveObject_FOOD Food { get { return _food; } }

		[SerializeField]
		float _smokingHours;

		[SerializeField, HideInInspector]
		float _originalSmokingHours;

		[SerializeField]
		PlayerSkills.ExpSource _skillExpSource = PlayerSkills.ExpSource.FOOD_COOKED_SMALL;

		bool _isSmoked;
		public bool IsSmoked { get { return _isSmoked; } }

		public bool IsBeingSmoked { get; set; }

		/// <summary>
		/// -1 means no chef; it is reset to -1 when that player disconnects.
		/// </summary>
		int _playerChefID = -1;
		public int PlayerChefID
		{
			get { return _playerChefID; }
			set { _playerChefID = value; }
		}

		public UnityEvent Smoked;

		void Start()
		{
			EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
		}

		void OnDestroy()
		{
			EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
		}

		void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
		{
			if (_playerChefID != disconnectedEvent.PlayerId)
			{
				return;
			}

			// Player cooking has disconnected. Oh well.
			_playerChefID = -1;
		}

		public void Smoke()
		{
			SmokeManual(GameTime.DeltaTimeHour);
		}

		public void SmokeManual(float hours)
		{
			if (_isSmoked)
			{
				return;
			}

			// The remaining hours are clamped to 0..original, e.g. 2 left minus 0.5 gives 1.5; a
			// step that overshoots lands on 0, which triggers completion.
			_smokingHours -= hours;

			_smokingHours = Mathf.Clamp(_smokingHours, 0, _originalSmokingHours);

			SetSmokingInShader();

			if (_smokingHours <= 0)
			{
				ReplicatedSetSmoked();
			}
		}

		void SetSmoked()
		{
			// The guard means completion runs once, even when both the local path and the
			// replicated path call it.
			if (_isSmoked)
			{
				return;
			}
			OnSmoked();

			if (PlayerChefID != -1)
			{
				EventManager.RaiseEvent(new ExperienceEvent(PlayerChefID, PlayerSkills.Skills.COOKING, _skillExpSource));
			}
			else
			{
				Debug.LogWarning("Smoking:: PlayerChefID not assigned - will not award exp");
				EventManager.RaiseEvent(new ExperienceEvent(0, PlayerSkills.Skills.COOKING, _skillExpSource));
			}
		}

		/// <summary>
		/// With loading true the state is restored silently, without invoking Smoked.
		/// </summary>
		void OnSmoked(bool loading = false)
		{
			_isSmoked = true;
			if (!_food.Spoiled)
			{
				_food.Spoilable = false;
				Food.DisplayNamePrefixes.Clear();
				Food.DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_SMOKED", 0);
			}
			if (!loading)
			{
				Smoked?.Invoke();
			}
		}

		void SetSmokingInShader()
		{
			// Progress runs from 0 at full hours to 1 when done, e.g. 1.5 of 6 hours left gives
			// 0.75. Each renderer's block is read back first, so its other values are kept.
			float smoking = _isSmoked ? 1f : Mathf.Clamp01(1f - _smokingHours / _originalSmokingHours);

			for (int i = 0; i < _food.renderers.Length; ++i)
			{
				_food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
				_food.PropertyBlock.SetFloat("_Smoked", smoking);
				_food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
			}
		}

		void OnApplicationFocus(bool focus)
		{
			// reset shader values onto objects when focus returns to the application
			if (focus)
			{
				SetSmokingInShader();
			}
		}

		void ReplicatedSetSmoked()
		{
			if (MPExtensions.IsMultiplayer(Game.Mode))
			{
				ReplicateSetSmoked message = new ReplicateSetSmoked()
				{
					SaveablePrefab = this.gameObject.GetComponent<SaveablePrefab>()
				};
				message.Post();
			}
			SetSmoked();
		}

		public JObject Save()
		{
			JObject result = new JObject();

			result.AddField("SmokingHours", _smokingHours);

			return result;
		}

		public void Load(JObject data)
		{

			_smokingHours = data.GetField("SmokingHours").GetValue<float>();

			// A saved count at or below zero means the food was already smoked.
			if (_smokingHours <= 0)
			{
				OnSmoked(true);
			}

			SetSmokingInShader();
		}

		private class ReplicateSetSmoked: MultiplayerMessage
		{
			[Replicate]
			public SaveablePrefab SaveablePrefab;

			public override void OnPeer()
			{
				this.SaveablePrefab.GetComponent<Smoking>().SetSmoked();
			}
		}

	}
}

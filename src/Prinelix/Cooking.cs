/*
 * Tracks cooking of a food item as a countdown of remaining hours from an original value to zero,
 * driven per frame by Burn or directly by BurnManual. Each step clamps the countdown and updates
 * the renderers' _Cooked shader value. Reaching zero marks the food cooked, tags its name with a
 * cooked prefix, raises Cooked and awards cooking experience to the recorded chef. A disconnect
 * listener, added in Start and removed in OnDestroy, clears the chef id. Only the remaining hours
 * are saved, and Load re-derives the cooked state without raising events.
 */
using Prinelix.AccountServices;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
    public class Cooking : MonoBehaviour
    {
        [SerializeField]
        private PlayerSkills.ExpSource _skillExpSource = PlayerSkills.ExpSource.FOOD_COOKED_SMALL;
        [PREFAB_PROCESSOR_GetComponent, SerializeField]
        private InteractiveObject_FOOD _food;
        public InteractiveObject_FOOD Food => _food;
        
        [SerializeField]
        private bool _hasToBeCooked;

        [SerializeField]
        private float _cookingHours;
        [SerializeField, HideInInspector]
        private float _originalCookingHours;

        /// <summary>
        /// -1 means no chef; BurnManual then awards experience to player 0.
        /// </summary>
        private int _playerChefID = -1;

        public int PlayerChefID
		{
            get { return _playerChefID; }
            set { _playerChefID = value; }
		}

        private bool _isCooked;
        public bool IsCooked
        {
            get { return _isCooked; }
            set { _isCooked = value; }
        }

        public UnityEvent BeganCooking;
        public UnityEvent Cooked;
        private void Start()
        {
            EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        private void OnDestroy()
        {
	        EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
        }

        private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
        {
            if (_playerChefID != disconnectedEvent.PlayerId)
            {
                return;
            }

            // Clearing the id sends the eventual experience to the player-0 fallback instead of a
            // departed player.
            _playerChefID = -1;
        }

        public bool IsBeingCooked { get; set; }

		public float GetCookingProgress()
        {
            // Returns the remaining share, not the done share: original 2 hours with 0.5 left
            // gives 100 * 0.5 / 2 = 25.
            if (_hasToBeCooked && _cookingHours >= 0)
            {
                float oneOverMax = 1f / _originalCookingHours;
                float cookingPercent = Mathf.Abs(_cookingHours) * oneOverMax;
                return 100 * cookingPercent;
            }
            else
            {
                return 0;
            }
        }

        public void Burn(float heat)
        {
            // Scales heat by the frame's length in game hours, so the countdown advances by heat
            // hours per game hour.
            BurnManual(heat * GameTime.DeltaTimeHour); 
        }

        public void BurnManual(float hours)
        {
            if(_isCooked)
            {
                return;
            }

            // Fires only while the countdown is still full, which is on the first burn step from
            // an uncooked start.
            if (_cookingHours == _originalCookingHours)
            {
                BeganCooking?.Invoke();
            }

            _cookingHours -= hours;

            // Clamping keeps the countdown within 0 to the original, so a negative amount cannot
            // push it above its start.
            _cookingHours = Mathf.Clamp(_cookingHours, 0f, _originalCookingHours);

            // Example: original 1 hour, burn 0.3 leaves 0.7 and sets _Cooked to 1 - 0.7 / 1 = 0.3.
            SetCookingInShader();

            if (_cookingHours <= 0 && !_isCooked)
            {
                OnCooked();
                if (PlayerChefID != -1)
                {
                    EventManager.RaiseEvent(new ExperienceEvent(PlayerChefID, PlayerSkills.Skills.COOKING, _skillExpSource));
                }
                else
                {
                    Debug.LogWarning("Cooking:: PlayerChefID not assigned - award exp to LocalPlayer (failsafe)");
                    EventManager.RaiseEvent(new ExperienceEvent(0, PlayerSkills.Skills.COOKING, _skillExpSource));
                }

                if (Food.Provenance == MeatProvenance.Crab)
                {
                    EventManager.RaiseEvent(new AchievementUnlockEvent(EAchievement.CRABBY_PATTY));
                }
            }
        }

        /// <summary>
        /// The loading flag skips resetting TimePicked and raising Cooked, so restoring a save does
        /// not behave like a fresh cook.
        /// </summary>
        private void OnCooked(bool loading = false)
        {
            _isCooked = true;
            if(!Food.Spoiled)
            {
                if (!loading)
                {
                    //Update food state
                    _food.TimePicked = GameTime.Now;
                }

                // Spoiled food keeps its existing prefixes and gets no cooked prefix.
                Food.DisplayNamePrefixes.Clear();
                Food.DisplayNamePrefixes.AddOrIgnore("ITEM_DISPLAY_NAME_PREFIX_COOKED", 0);
            }

            if (!loading)
            {
                Cooked?.Invoke();
            }
        }

        public void SpoilManual()
        {
            SetSpoilingInShader();
        }

        private void SetSpoilingInShader()
        {
            for (int i = 0; i < _food.renderers.Length; i++)
            {
                // Reading each renderer's block first keeps its other properties when only the
                // colour is changed.
                _food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
                _food.PropertyBlock.SetColor("_Color", new Color(0.83f, 1, 0.73f, 1));
                _food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
            }
        }

        private void SetCookingInShader()
        {
            //set shader to cooking
            float cooked = _isCooked ? 1 : Mathf.Clamp01(1f - _cookingHours / _originalCookingHours);
            for (int i = 0; i < _food.renderers.Length; i++)
            {
                _food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
                _food.PropertyBlock.SetFloat("_Cooked", cooked);
                _food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
            }
        }

        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // Reapplies the shader value when the application regains focus.
                SetCookingInShader();
            }
        }


        #region SAVE & LOAD ---------------------------------------------------------------


        public JObject Save()
        {
            JObject data = new JObject();

            data.AddField("cookingPoints", JSerializer.Serialize(_cookingHours));

            return data;
        }

        public void Load(JObject data)
        {
            // Only the countdown is persisted; the cooked flag is rebuilt from it below.
            _cookingHours = data.GetField("cookingPoints").GetValue<float>();

            if (_cookingHours <= 0)
            {
                OnCooked(true);
            }

            SetCookingInShader();
        }

        #endregion

    }
}

/*
 * Ties a networked player object to its per-player components. When Bolt attaches the entity, the
 * player takes its Id from the attach token and joins the registry. Initialize then passes the
 * player to each listed component and to every IIdleUntilInitialized under the player and under
 * its camera. SetCamera must run before Initialize, and SetUI supplies the canvas that the owner's
 * speech view is placed in. Save gathers component data into one JObject keyed by section name,
 * while achievements go to prefs under a per-Id key; Load reads the same keys back.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using JObject = Prinelix.Serialization.Json.JObject;
using Prinelix.Serialization;
using Prinelix.UI;
using Renmelia;
using Renmelia.Designer.Settings.NodeSystem;
using Prinelix.UI.Controllers;
using Prinelix.Crafting;
using Photon.Bolt;

namespace Prinelix
{
    /// <summary>
    /// Runs in the editor as well as in play mode, so Unity callbacks such as OnDestroy also fire
    /// outside play.
    /// </summary>
    [ExecuteInEditMode]
    public class Player : MultiplayerBehaviour, IPlayer, ISaveable, IIdleUntilInitialized
    {
        #region Properties
        /// <summary>
        /// Assigned from the attach token in Attached, and also used to build the achievement prefs
        /// key.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Read only by SetStateAnimator, where 1 picks the female model and any other value picks
        /// the male one.
        /// </summary>
        public int Gender { get; set; } = 0;

        private PlayerCamera _playerCamera;
        public PlayerCamera PlayerCamera => _playerCamera;

        private PlayerUI _playerUI;
        public PlayerUI PlayerUI => _playerUI;

        [SerializeField] UiThing PlayerSpeechControllerView;
        /// <summary>
        /// Yields null when the referenced controller is not a PlayerSpeech.
        /// </summary>
        public PlayerSpeech PlayerSpeech => PlayerSpeechControllerView.Controller as PlayerSpeech;

        [SerializeField] private Character _character;
        public Character Character => _character;

        [SerializeField] private Movement _movement;
        public Movement Movement => _movement;

        [SerializeField] private Statistics _statistics;
        public Statistics Statistics => _statistics;

        [SerializeField] private Prinelix.Crafting.Inventory _inventory;
        public Prinelix.Crafting.Inventory Inventory => _inventory;

        [SerializeField] private Prinelix.Crafting.Holder _holder;
        public Prinelix.Crafting.Holder Holder => _holder;

        [SerializeField] private Prinelix.Crafting.User _user;
        public Prinelix.Crafting.User User => _user;

        [SerializeField] private Prinelix.Crafting.Interacter _interacter;
        public Prinelix.Crafting.Interacter Interacter => _interacter;

        [SerializeField] private Prinelix.Crafting.Crafter _crafter;
        public Prinelix.Crafting.Crafter Crafter => _crafter;

        [SerializeField] private Prinelix.Crafting.FireLighter _lighter;
        public Prinelix.Crafting.FireLighter Lighter => _lighter;

        [SerializeField] private Skinner _skinner;
        public Skinner Skinner => _skinner;

        [SerializeField] private Prinelix.Crafting.Dragger _dragger;
        public Prinelix.Crafting.Dragger Dragger => _dragger;

        [SerializeField] private GameInputController _gameInput;
        public GameInputController GameInput => _gameInput;

        [SerializeField] private WatchController _watch;

        public WatchController Watch
        {
            get { return _watch; }
        }

        [SerializeField] private SpyGlass _spyGlass;

        public SpyGlass SpyGlass
        {
            get { return _spyGlass; }
        }

        [SerializeField] private Audio _audio;

        public Audio Audio
        {
            get { return _audio; }
        }

        [SerializeField] private DeveloperMode _developerMode;

        public DeveloperMode DeveloperMode
        {
            get { return _developerMode; }
        }

        [SerializeField] private PlayerSkills _playerSkills;
        public PlayerSkills PlayerSkills => _playerSkills;

        [SerializeField] private PlayerExperience _playerExperience;
        public PlayerExperience PlayerExperience => _playerExperience;

        [SerializeField] private HotkeyController _hotkeys;
        public HotkeyController Hotkeys => _hotkeys;

        [SerializeField] private Achievements _achievements;
        public Achievements Achievements => _achievements;

        private bool _initialized;
        public bool IsInitialized => _initialized;

        public Peer Peer { get; set; }

        /// <summary>
        /// Typed view of the Bolt entity state for this player.
        /// </summary>
        public IPlayerState MultiplayerState => GetMultiplayerState<IPlayerState>();

        /// <summary>
        /// True only on the machine that controls this entity; it gates vibration and decides how
        /// SetSpeechUI obtains its view.
        /// </summary>
        public bool IsOwner => entity.IsOwner;
        #endregion Properties

        #region Methods
        /// <summary>
        /// The Rewired player assigned through SetInput, which SetVibration sends rumble to.
        /// </summary>
        public Rewired.Player Input { get; private set; }

        public override void Attached()
        {
            base.Attached();
            // The attach token is cast to Renmelia.MultiplayerTokens.ID, so a token of another
            // type throws here. Id is assigned before PlayerRegistry.Link, so it is already in
            // place when the registry receives this player.
            Id = ((Renmelia.MultiplayerTokens.ID)entity.AttachToken).Id;
            PlayerRegistry.Link(this);
        }

        public override void Detached()
        {
            base.Detached();
            // Mirrors Attached by removing this player from PlayerRegistry once Bolt detaches the
            // entity.
            PlayerRegistry.Unlink(this);
        }

        [SerializeField] WatchLoader _watchLoader;
        void OnDestroy()
        {
            // The watch loader object is destroyed along with the player, but only when IsValid
            // reports that it still exists.
            if(_watchLoader.IsValid())
                _watchLoader.gameObject.Destroy();
        }

        public void SetStateAnimator()
        {
            var _thirdPerson = Character.CharacterThirdPerson;
            var isFemale = Gender == 1;
            // Looks up the male model child first and replaces that result with the female child
            // when Gender is 1. If the chosen child or its Animator is missing, the Bolt state
            // keeps its current animator; for example, Gender 1 with no female child leaves
            // animatorHolder null and nothing is set.
            Transform animatorHolder = _thirdPerson.transform.Find("Stranded_Deep_Main_Character");
            if (isFemale)
                animatorHolder = _thirdPerson.transform.Find("Stranded_Deep_Main_FemaleCharacter");

            if (animatorHolder)
            {
                Animator _tpAnimator = animatorHolder.GetComponent<Animator>();
                if (_tpAnimator) state.SetAnimator(_tpAnimator);
            }
        }

        public void Initialize()
        {
            // A second call returns here, so Initialize runs its body at most once.
            if (_initialized)
                return;

            // Set before the fan-out below because GetComponentsInChildren on this object also
            // returns this Player, which implements IIdleUntilInitialized. That nested call then
            // stops at the guard instead of recursing.
            _initialized = true;

            // Each listed component receives this player before any IIdleUntilInitialized child
            // starts its own initialization.
            _character.SetPlayer(this);
            _movement.SetPlayer(this);
            _statistics.SetPlayer(this);
            _inventory.SetPlayer(this);
            _holder.SetPlayer(this);
            _crafter.SetPlayer(this);
            _gameInput.SetPlayer(this);
            _watch.SetPlayer(this);
            _audio.SetPlayer(this);
            _developerMode.SetPlayer(this);
            _playerSkills.SetPlayer(this);
            _playerExperience.SetPlayer(this);
            _hotkeys.SetPlayer(this);
            _spyGlass.SetPlayer(this);
            _achievements.SetPlayer(this);

            // Remote players bind their speech controller here, to the local player's view; the
            // owner does this through SetUI instead.
            if(!IsOwner)
                SetSpeechUI();

			// Collects one line per initialized component and writes the whole text once through
			// MultiplayerMng.Log at the end.
			string log = "";
			log += $"Initialize Player {this.Id} Owner {this.IsOwner}";
			var initializables = this.GetComponentsInChildren<IIdleUntilInitialized>();
			foreach (var init in initializables) {
				log += "\n ֎ " + init.GetType().Name;
				init.Initialize();
			}

			// Requires SetCamera to have run first, since _playerCamera is dereferenced here; the
			// camera's initializables run after the player's own.
			var playerCamInit = _playerCamera.GetComponentsInChildren<IIdleUntilInitialized>();
			foreach (var init in playerCamInit) {
				log += "\n ֎ " + init.GetType().Name;
				init.Initialize();
			}

			Renmelia.MultiplayerMng.Log(log, "attach/detach", "yellow");
        }

        public void SetInput(Rewired.Player input)
        {
            Input = input;
        }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            // Only the owning instance forwards rumble to its Rewired player; on other instances
            // the call does nothing.
            if(IsOwner)
                Input.SetVibration(motorIndex, motorLevel, duration);
        }

        public void SetCamera(PlayerCamera playerCamera)
        {
            _playerCamera = playerCamera;
        }

        public void SetUI(PlayerUI playerUI)
        {
            _playerUI = playerUI;
            // Binds speech as soon as the UI is stored, so the owner's view is placed on this UI's
            // canvas.
            SetSpeechUI();
        }

        public void SetSpeechUI()
        {
            Prinelix.UI.ViewAdapterBase viewInstance;
            // The owner instantiates its own speech view under the UI canvas, while a remote
            // player reuses the view that the local player's PlayerSpeech already holds. In either
            // case the controller then receives that view and this player.
            if (IsOwner)
            {
                // The owner branch returns without binding if the view reference, its controller
                // or its prefab is missing.
                if (PlayerSpeechControllerView == null || PlayerSpeechControllerView.Controller == null || PlayerSpeechControllerView.ViewPrefab == null) return;
                viewInstance = Instantiate(PlayerSpeechControllerView.ViewPrefab);
                // Passing false for worldPositionStays keeps the prefab laid out relative to the
                // canvas, and SetAsLastSibling draws it above earlier siblings.
                viewInstance.transform.SetParent(_playerUI.Canvas.transform, false);
                viewInstance.transform.SetAsLastSibling();
                viewInstance.transform.localPosition = Vector3.zero;
                viewInstance.transform.localRotation = Quaternion.identity;
            }
            else
            {
                // Depends on the local player having built its view first; if it has not, this
                // returns without binding.
                viewInstance = PlayerRegistry.LocalPlayer.PlayerSpeech.View;
                if (viewInstance == null) return;
            }
            PlayerSpeechControllerView.Controller.SetView(viewInstance);
            (PlayerSpeechControllerView.Controller as PlayerSpeech).SetPlayer(this);
        }

        // function to handle storing achievements, since we can't store them normally in the save slot
        public static string GetAchivementSaveFieldName(int id)
        {
            // For example, id 2 gives the key "pId2_a", so each player id has its own achievement
            // entry.
            return "pId" + id + "_a";
        }
        #endregion Methods

        #region Saving
        public JObject Save()
        {
            // Each section is added under its name only when its save result is non-null; a
            // missing section is simply absent from the returned object.
            var data = new JObject();

            var movementData = SavingUtilities.Save(_movement);
            if (movementData != null)
                data.AddField("Movement", movementData);

            var statsData = SavingUtilities.Save(_statistics);

            if (statsData != null)
                data.AddField("Statistics", statsData);

            var invData = SavingUtilities.Save(_inventory);
            // Inventory is also rejected when the JObject reports IsNull. In that case no
            // Inventory field is written, and an immediate 8-second notification for player id 0
            // is raised instead.
            if (invData != null && !invData.IsNull())
                data.AddField("Inventory", invData);
            else
            {
                Debug.LogError("NULL INVENTORY!");
                var notification = new LocalizedNotification(new Prinelix.UI.Notification()) {
                    Priority = NotificationPriority.Immediate,
                    Duration = 8f,
                    PlayerId = 0,
                };
                notification.MessageText.SetTerm("NULL INVENTORY! THIS SHOULD NOT HAPPEN, PLEASE CONTACT PRINELIX TEAM ON THE STEAM FORUMS.");
                notification.Raise();
            }
                

            var holderData = SavingUtilities.Save(_holder);
            if (holderData != null)
                data.AddField("Holder", holderData);

            var crafterData = SavingUtilities.Save(_crafter);
            if (crafterData != null)
                data.AddField("Crafter", crafterData);

            var skills = SavingUtilities.Save(_playerSkills);
            if(skills != null)
                data.AddField("Skills", skills);

            var hotkeyData = SavingUtilities.Save(_hotkeys);
            if(hotkeyData != null)
                data.AddField("Hotkeys", hotkeyData);

            var achivementData = SavingUtilities.Save(_achievements);
            // Achievements are not part of the returned object; they are written to prefs under
            // this player's key, which Load reads back with the same key.
            Prinelix.Obfuscated.Serialization.SavingUtilities.SaveToPrefs(GetAchivementSaveFieldName(Id), achivementData);
            return data;
        }

        public void Load(JObject data)
        {
            // Crafter is restored first. The remaining sections follow in a fixed order and are
            // passed to SavingUtilities.Load as read, with no presence check except for Movement.
            var crafterData = data.GetField("Crafter");
            SavingUtilities.Load(_crafter, crafterData);
            
            var movementData = data.GetField("Movement");
            // Without saved movement data, a player whose Id is not 0 in multiplayer is moved
            // close to player 0. In single player, or for Id 0, the current position stays.
            if (movementData.IsValid())
            {
                SavingUtilities.Load(_movement, movementData);
            }
            else if (Game.Mode.IsMultiplayer() && Id != 0)
            {
                this.SetTransformCloseTo(PlayerUtilities.GetPlayerFromId(0));
            }

            var statsData = data.GetField("Statistics");
            SavingUtilities.Load(_statistics, statsData);

            var invData = data.GetField("Inventory");
            SavingUtilities.Load(_inventory, invData);

            var holderData = data.GetField("Holder");
            SavingUtilities.Load(_holder, holderData);

            var skills = data.GetField("Skills");
            SavingUtilities.Load(_playerSkills, skills);

            var hotkeyData = data.GetField("Hotkeys");
            SavingUtilities.Load(_hotkeys, hotkeyData);

            // Reads the prefs key that Save wrote, so the Id at load time must match the Id used
            // at save time.
            var achiveData = Prinelix.Obfuscated.Serialization.SavingUtilities.LoadFromPrefs(GetAchivementSaveFieldName(this.Id));
            _achievements.Load(achiveData);
        }
        #endregion Saving
    }
}

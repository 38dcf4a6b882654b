/*
 * Provides developer tools for the player: a fly mode driven by movement input, spawning prefabs
 * in front of the camera, and teleporting to a zone or position. Toggling fly mode, called god
 * mode here, clears the movement's grounded, water, platform, ladder and ledge state. In
 * multiplayer a message repeats the toggle on peers. Spawning goes through MultiplayerMng and may
 * also post a create message, depending on whether the prefab has a multiplayer name and whether
 * this side is a client. SetPlayer must run before FixedUpdate or teleporting, since both read the
 * player.
 */
using Prinelix.Developer.UI;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
    public class DeveloperMode : MonoBehaviour, INeedPlayerComponent
    {
        /// <summary>
        /// Copied into the fly flag in Awake; changing it later has no effect.
        /// </summary>
        public bool startInFlyMode = false;
        public KeyCode toggleMode = KeyCode.G;
        public KeyCode flyUp = KeyCode.E;
        public KeyCode flyDown = KeyCode.Q;
        /// <summary>
        /// Speed for the current physics step: normal by default, maximum while sprinting, minimum
        /// while crouching.
        /// </summary>
        float curSpeed;
        float minFlySpeed = 20f;
        float nrmFlySpeed = 35f;
        float maxFlySpeed = 75f;
        bool _inFlyMode;

        public bool InFlyMode => _inFlyMode;

        [SerializeField]
        private System.Collections.Generic.List<GameObject> _items;

        [SerializeField]
        private System.Collections.Generic.List<GameObject> _tools;

        [SerializeField]
        private System.Collections.Generic.List<GameObject> _consumables;

        private IPlayer _player;

        public IPlayer Player => _player;

        private CharacterController _characterController;

        private void Awake()
        {
            _characterController = GetComponent<CharacterController>();
            _inFlyMode = startInFlyMode;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void Create(GameObject prefab, float offset = 0f)
        {
            // A null prefab, a prefab without ISaveablePrefab, or an id of 0 all give 0, and then
            // nothing is spawned.
            uint prefabId = prefab?.GetComponent<ISaveablePrefab>()?.PrefabId ?? 0;
            if (prefabId == 0)
            {
                return;
            }

            Create(prefabId, offset);
        }

        public void Create(uint prefabId, float offset = 0f)
        {
            // Spawn item in front of camera
            Vector3 flatdir = Camera.main.transform.forward;
            // Flattening the camera's forward keeps the spawn point level. A camera looking
            // straight up or down leaves a zero vector, which stays zero after Normalize, so the
            // item appears at the player's position plus the offset.
            flatdir.y = 0;
            flatdir.Normalize();

            string mpName;
            bool hasMP = Prinelix.Serialization.Prefabs.TryGetMultiplayerPrefabName(prefabId, out mpName);
            // One unit ahead of the player horizontally, raised by offset.
            Vector3 pos = transform.position + flatdir + Vector3.up * offset;
            if (hasMP)
            {
                // For prefabs with a multiplayer name, a client only posts the create message,
                // whose OnPeer instantiates the prefab on the receiving side; otherwise this side
                // instantiates it directly.
                if (Game.Mode.IsClient())
                {
                    // The id is cast to short for the message and back to uint in OnPeer, so ids
                    // above 32767 do not survive that round trip.
                    var msg = new ReplicateCreate() { PrefabId = (short)prefabId, Pos = pos };
                    msg.Post();
                }
                else
                {
                    MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, pos, Quaternion.identity, MiniGuid.New());
                }
            }
            else
            {
                MultiplayerMng.Instantiate<SaveablePrefab>(prefabId, pos, Quaternion.identity, MiniGuid.New());
                // MSG needs to be sent last so it will get appended to
                // the destroy message that MultiplayerMng.Instantiate
                // sends when trying to distribute a object with no MPName
                var msg = new ReplicateCreate() { PrefabId = (short)prefabId, Pos = pos };
                msg.Post();
            }
        }

        private void FixedUpdate()
        {
            // Only the owning player's instance moves the controller; other copies keep the fly
            // flag but do nothing here.
            if (!_inFlyMode || !_player.IsOwner)
                return;

            if (DeveloperConsolePresenter.Instance && DeveloperConsolePresenter.Instance.IsOpen)
                return;

            float x = _player.Input.GetAxis(RewiredAction.Move_Horizontal);
            float z = _player.Input.GetAxis(RewiredAction.Move_Vertical);

            curSpeed = nrmFlySpeed;

            if (_player.Input.GetButton(RewiredAction.Sprint))
            {
                curSpeed = maxFlySpeed;
            }

            // Crouch is checked after sprint, so holding both gives the minimum speed.
            if (_player.Input.GetButton(RewiredAction.Crouch))
            {
                curSpeed = minFlySpeed;
            }

            Vector3 movement = new Vector3(x, 0, z);
            // Input is turned into camera space, so looking up or down makes forward input climb
            // or sink.
            movement = _player.PlayerCamera.transform.TransformDirection(movement);
            movement *= curSpeed;
            // Inside FixedUpdate, Time.deltaTime returns the fixed step length.
            _characterController.Move(movement * Time.deltaTime);
        }

        private void ToggleGodMode()
        {
            if (!_inFlyMode)
            {
                _player.Movement.GodMode = true;
                _player.Movement.falling = false;
                _player.Movement.grounded = false;
                _player.Movement.InWater = false;
                _player.Movement.ActivePlatform = null; 
                _player.Movement.activeLadder = null;
                _player.Movement.activeLedge = null;
                _inFlyMode = true;
            }
            else if (_inFlyMode)
            {
                _player.Movement.activeLadder = null;
                _player.Movement.ActivePlatform = null;
                _player.Movement.GodMode = false;
                _inFlyMode = false;
            }
        }

        public bool Teleport(int zoneId)
        {
            // Ids 0 through 48 are accepted; anything else returns false without moving the
            // player.
            if (zoneId < 0 || zoneId > 48)
            {
                return false;
            }
            else
            {
                Zone zone = Singleton<StrandedWorld>.Instance.Zones[zoneId];
                Teleport(zone.transform.position);
                return true;
            }
        }

        public bool Teleport(Vector3 position)
        {
            // Teleporting always leaves the player in fly mode, turning it on and replicating that
            // if needed.
            if (!_inFlyMode)
            {
                ReplicatedToggleGodMode();
            }
            // Places the player 22.5 units above the target point.
            _player.transform.position = position + Vector3.up * 22.5f;
            return true;
        }

        public void ReplicatedToggleGodMode()
        {
            // The message is posted before the local toggle; peers run ToggleGodMode on their own
            // copy of this player.
            if (Game.Mode.IsMultiplayer())
            {
                var msg = new ReplicateToggleGod() { Player = this.Player };
                msg.Post();
            }
            ToggleGodMode();
        }

        class ReplicateToggleGod : MultiplayerMessage
        {
            [Replicate]
            public IPlayer Player;

            public override void OnPeer()
            {
                Player.DeveloperMode.ToggleGodMode();
            }
        }


        class ReplicateCreate : MultiplayerMessage
        {
            [Replicate] public short PrefabId;
            [Replicate] public Vector3 Pos;

            public override void OnPeer()
            {
                MultiplayerMng.Instantiate<SaveablePrefab>((uint)PrefabId, Pos, Quaternion.identity, MiniGuid.New());
            }
        }
    }
}

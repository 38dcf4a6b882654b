/*
 * Drives a player's character model for first- and third-person views. In the menu, Start only
 * triggers a pose and then destroys the IK, tie physics and this component. In play, SetPlayer
 * must run first, because Update and LateUpdate return early while _player is null. Once it has
 * run, Update sets animator layer weights, watch IK weight and aim IK bone weights from the
 * player's state. LateUpdate then moves the shared aim target toward a point ahead of the camera.
 * The public Set methods toggle body, head and arm-effect visibility for callers.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

using Prinelix;
using Photon.Bolt;

using static Renmelia.MultiplayerTokens;
using Photon.Realtime;
using Renmelia;

namespace Prinelix
{
    public class CharacterRenderer : MonoBehaviour, INeedPlayerComponent
    {
        public enum RAGDOLL_TYPE
        {
            Male_Ragdoll,
            Female_Ragdoll,
        }



        #region public variables
        /// <summary>
        /// This flag enables tie physics, selects animator layers 4–7 instead of 1–3, lowers the
        /// aim IK bone weights to 0.1 and keeps HoldingItemFloat at 0.
        /// </summary>
        public bool THIRD_PERSON_CHARACTER = false;

        public Transform CameraPosition;
        public Transform CameraRigPosition;
        public Transform WatchPosition;
        public Transform HoldingPosition;
        public Transform ProxyBodyPosition;

        [SerializeField] Animator _animatorController;
        public Animator AnimController { get { return _animatorController; } }

        [SerializeField] AnimationEventPlayer _animationEventPlayer;
        public AnimationEventPlayer AnimationEventPlayer { get { return _animationEventPlayer; } }

        
        [SerializeField] DynamicBone _tiePhysics;
        [SerializeField] LimbIK Left_Arm;
        /// <summary>
        /// This weight ramps by 3.5 per second, so it reaches 1 from 0 in about 0.29 s. Because the
        /// limit is checked before each step, it can end one step above 1 or below 0; at 60 fps a
        /// step is about 0.058.
        /// </summary>
        float _leftHandIKWeight;
        [SerializeField] AimIK _aimIK;
        Transform _aimTarget;
        Vector3 _aimTargetSmooth;

        public Transform watchTargetParent;

        [SerializeField] Transform _aimTargetTransform;
        [UnityEngine.Serialization.FormerlySerializedAs("_characterRenderers")]
        [SerializeField] List<Renderer> _renderers;
        [UnityEngine.Serialization.FormerlySerializedAs("_characterHeadRenderers")]
        [SerializeField] Renderer[] _headRenderers;
        [SerializeField] ArmEffectBase[] _armEffects;
        [SerializeField] RAGDOLL_TYPE _playerRagdollType;
        public RAGDOLL_TYPE PlayerRagdollType { get { return _playerRagdollType; } }
        [SerializeField] RendererPlayerStatusEffectView _sunburnEffect;
        public RendererPlayerStatusEffectView SunburnEffect { get { return _sunburnEffect; } }
        [SerializeField] GameObject _hatEasy;
        [SerializeField] GameObject _hatHard;
        #endregion

        #region INeedPlayerComponent...
        IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }
        #endregion

        /// <summary>
        /// This is a per-second lerp rate. At 60 fps, t = 15/60 = 0.25, so the target closes a
        /// quarter of the remaining gap each frame.
        /// </summary>
        private float armCameraFollowSmoothness = 15.0f;

        private void Start()
        {
            if (Game.State == GameState.Menu)
            {
                _animatorController.SetTrigger("Menu_Pose");
                // Unscaled time keeps the menu pose animating even when Time.timeScale is zero.
                _animatorController.updateMode = AnimatorUpdateMode.UnscaledTime;
                Destroy(_aimIK);
                Destroy(Left_Arm);
                Destroy(_tiePhysics);
                Destroy(this);
            }
            else
            {
                //Turn off physics if first person
                if (_tiePhysics != null)
                {
                    if (THIRD_PERSON_CHARACTER)
                    {
                        _tiePhysics.enabled = true;
                    }
                    else
                    {
                        _tiePhysics.enabled = false;
                    }
                }

                // Hat visibility is decided once here, from the server's difficulty at startup.
                SetDifficultyHatRenderers();
            }
        }

        #region INeedPlayerComponent...
        public void SetPlayer(IPlayer player)
        {
            // _player must be assigned before the AimTarget read below. Each call to SetPlayer
            // also creates another Watch_IK_Target object through SetupWatchIK.
            _player = player;

            _animationEventPlayer.SetPlayer(player);

            for (int i = 0; i < _armEffects.Length; i++)
            {
                _armEffects[i].SetPlayer(player);
            }

            _aimTarget = _player.Character.AimTarget;

            SetupWatchIK();
        }
        #endregion

        private void SetDifficultyHatRenderers()
        {
            // Creative shows the easy hat and Hard shows the hard hat. Any other mode hides both.
            bool creative = (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Creative);
            bool hard = (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Hard);

            if (_hatEasy != null)
            {
                _hatEasy.SetActive(creative);
            }
            if (_hatHard != null)
            {
                _hatHard.SetActive(hard);
            }
        }

        /// <summary>
        /// Only the shadow mode and shadow receiving change here; whether each renderer is enabled
        /// is left untouched.
        /// </summary>
        public void SetSpyglassRenderers(bool shadowsOnly = false)
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                _renderers[i].shadowCastingMode = shadowsOnly ? UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly : UnityEngine.Rendering.ShadowCastingMode.On;
                _renderers[i].receiveShadows = true;
            }
        }

        public void SetHeadRenderers(bool enabled, bool shadowsOnly = false)
        {
            for (int i = 0; i < _headRenderers.Length; i++)
            {
                _headRenderers[i].enabled = enabled;
                _headRenderers[i].shadowCastingMode = shadowsOnly ? UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly : UnityEngine.Rendering.ShadowCastingMode.On;
                // Hidden head renderers also stop receiving shadows, while visible ones receive
                // them.
                _headRenderers[i].receiveShadows = enabled;
            }
        }

        public void SetArmEffectActive(bool enabled)
        {
            for (int i = 0; i < _armEffects.Length; i++)
            {
                _armEffects[i].SetActive(enabled);
            }
        }

        public void SetRenderers(bool enabled)
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                _renderers[i].enabled = enabled;
            }
        }

        void SetupWatchIK()
        {
            // The left-arm IK target is created under watchTargetParent at a fixed local pose, so
            // the hand follows that parent whenever the IK weight is above zero.
            var target = new GameObject("Watch_IK_Target").transform;
            target.transform.parent = watchTargetParent;
            target.localPosition = new Vector3(-0.2382f, -0.0417f, 0.118f);
            target.localRotation = Quaternion.Euler(new Vector3(52.206f, -181.599f, -6.622f));
            Left_Arm.solver.target = target;
        }

        #region Unity functions
        private void Update()
        {
            if (_player == null)
                return;

            SetupAnimatorMasks();

            // Only the owning instance writes HoldingItem. HoldingItemFloat becomes 1 only when an
            // item is held in first person; otherwise it is 0.
            if (_player.IsOwner)
            {
                _animatorController.SetBool("HoldingItem", _player.Holder.CheckCurrent());
                _animatorController.SetFloat("HoldingItemFloat", _animatorController.GetBool("HoldingItem") ? !THIRD_PERSON_CHARACTER ? 1 : 0 : 0);
            }

            // The left-hand IK blends in only for first person. Blending out happens in either
            // view once the watch parameter drops to 0.1 or below.
            if (_animatorController.GetFloat("watch") > 0.1f)
            {
                if (!THIRD_PERSON_CHARACTER && _leftHandIKWeight <= 1)
                {
                    _leftHandIKWeight += 3.5f * Time.deltaTime;
                }
            }
            else
            {
                if (_leftHandIKWeight > 0)
                {
                    _leftHandIKWeight -= 3.5f * Time.deltaTime;
                }
            }

            Left_Arm.solver.IKPositionWeight = _leftHandIKWeight;
            Left_Arm.solver.IKRotationWeight = _leftHandIKWeight;

            // While an event animation, climbing, a vehicle or fire lighting is active, both aim
            // bones get zero weight so the spine ignores the camera aim.
            if (
                _player.Character.PlayingEventAnimation ||
                _player.Movement.ClimbingLedge ||
                _player.Movement.ClimbingLadder ||
                _player.Movement.Vehicle != null ||
                _player.GameInput.FireLighter.IsLightingFire
            )
            {
                _aimIK.solver.bones[0].weight = 0f;
                _aimIK.solver.bones[1].weight = 0f;
            }
            else
            {
                if (THIRD_PERSON_CHARACTER)
                {
                    _aimIK.solver.bones[0].weight = 0.1f;
                    _aimIK.solver.bones[1].weight = 0.1f;
                }
                else
                {
                    _aimIK.solver.bones[0].weight = 1f;
                    _aimIK.solver.bones[1].weight = 1f;
                }
            }
        }

        private void LateUpdate()
        {
            if (_player == null)
                return;

            // In water the aim target's local height is raised to 4.35; otherwise it is reset to
            // 0. The x and z values are kept.
            if (_player.Movement.InWater)
            {
                _aimTargetTransform.localPosition = new Vector3(_aimTargetTransform.localPosition.x, 4.35f, _aimTargetTransform.localPosition.z);
            }
            else
            {
                _aimTargetTransform.localPosition = new Vector3(_aimTargetTransform.localPosition.x, 0, _aimTargetTransform.localPosition.z);
            }

            // The goal point is the camera position plus 3.8 units along camera up and 20 units
            // along camera forward. It is reached gradually at the armCameraFollowSmoothness rate.
            _aimTargetSmooth = Vector3.Lerp(_aimTargetSmooth, _player.PlayerCamera.transform.position +
                                                              _player.PlayerCamera.transform.up * 3.8f +
                                                              _player.PlayerCamera.transform.forward * 20f, Time.deltaTime * armCameraFollowSmoothness);

            _aimTarget.transform.position = _aimTargetSmooth;

            // The solver transform is pointed at the target first. The character's forward is then
            // expressed in that transform's local space and used as the aim axis.
            _aimIK.solver.transform.LookAt(_aimTarget);
            _aimIK.solver.axis = _aimIK.solver.transform.InverseTransformDirection(transform.forward);
            _aimIK.solver.IKPosition = _aimTarget.position;
        }

        /// <summary>
        /// Sets animator layers to third/first person (third person can be overriden by certain cases like event animations)
        /// </summary>
        void SetupAnimatorMasks()
        {
            // Layers 1–3 carry the first-person set and layers 4–7 the third-person set. Layer 0
            // is never changed here.
            if (THIRD_PERSON_CHARACTER)
            {
                _animatorController.SetLayerWeight(1, 0f);
                _animatorController.SetLayerWeight(2, 0f);
                _animatorController.SetLayerWeight(3, 0f);


                _animatorController.SetLayerWeight(4, 1f);
                _animatorController.SetLayerWeight(5, 1f);
                _animatorController.SetLayerWeight(6, 1f);
                _animatorController.SetLayerWeight(7, 1f);
            }
            else
            {
                _animatorController.SetLayerWeight(4, 0f);
                _animatorController.SetLayerWeight(5, 0f);
                _animatorController.SetLayerWeight(6, 0f);
                _animatorController.SetLayerWeight(7, 0f);


                _animatorController.SetLayerWeight(1, 1f);
                _animatorController.SetLayerWeight(2, 1f);
                _animatorController.SetLayerWeight(3, 1f);
            }

            // This check runs after the view choice and overrides it, zeroing all of layers 1–7 so
            // only layer 0 animates.
            if (
                _player.Character.PlayingEventAnimation ||
                _player.Movement.ClimbingLadder ||
                _player.Movement.ClimbingLedge
            )
            {
                _animatorController.SetLayerWeight(1, 0f);
                _animatorController.SetLayerWeight(2, 0f);
                _animatorController.SetLayerWeight(3, 0f);

                _animatorController.SetLayerWeight(4, 0f);
                _animatorController.SetLayerWeight(5, 0f);
                _animatorController.SetLayerWeight(6, 0f);
                _animatorController.SetLayerWeight(7, 0f);
            }
        }
        #endregion

        public void InstantiatePlayerRagdoll(Vector3 position)
        {
            // The prefab is picked by ragdoll type, and its Id comes from the player, so SetPlayer
            // must have run. The position is applied only after instantiation.
            InteractiveObject_PLAYER_RAGDOLL ragBoll = MultiplayerMng.Instantiate<InteractiveObject_PLAYER_RAGDOLL>(_playerRagdollType == RAGDOLL_TYPE.Male_Ragdoll ? BoltPrefabs.Player_Ragdoll_Male : BoltPrefabs.Player_Ragdoll_Female, new MultiplayerTokens.SaveablePrefab()
            {
                Id = MiniGuid.PLAYER_RAGDOLL(_player),
            });

            ragBoll.transform.position = position;
        }
    }
}

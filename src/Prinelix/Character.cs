// The game's body of a player: places the first- and third-person models, drives their animators and shows the held item.
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The player's character. Each LateUpdate it moves to CurrentCharacterPosition (the player's
    /// own position, a ladder helper or a vehicle seat) unless an event animation places it. The
    /// animator calls (SetFloat, SetBool, SetInteger, CrossFade, the Play* moves) go to the
    /// animators of both models, so the first-person arms and the third-person body move together;
    /// the item animations of AnimationType go through the Animater.
    /// </summary>
    public class Character : MonoBehaviour, INeedPlayerComponent
    {
        private const float CLIMB_TIME = 1.2f;
        private const float FADE_TIME = 0.1f;

        [SerializeField] private CharacterRenderer _characterFirstPerson;
        [SerializeField] private CharacterRenderer _characterThirdPerson;
        [SerializeField] private Animater _animater;
        [SerializeField] private Transform _cameraRigTransform;
        [SerializeField] private Transform _playerCharacterPosition;
        [SerializeField] private Transform _ladderHelperPosition;
        [SerializeField] private Transform _aimTarget;
        [SerializeField] private AnimationClip _climbAnimation;

        private IPlayer _player;
        private Transform _currentCharacterPosition;
        private IPickupable _heldObject;
        private bool _itemHidden;

        public CharacterRenderer CharacterFirstPerson => _characterFirstPerson;
        public CharacterRenderer CharacterThirdPerson => _characterThirdPerson;
        public Animater Animater => _animater;

        /// <summary>
        /// The point the camera follows in first person.
        /// </summary>
        public Transform CameraRigTransform => _cameraRigTransform;

        /// <summary>
        /// The character's place on the player's own body; the default CurrentCharacterPosition.
        /// </summary>
        public Transform PlayerCharacterPosition => _playerCharacterPosition;

        public Transform LadderHelperPosition => _ladderHelperPosition;

        public Transform AimTarget => _aimTarget;

        /// <summary>
        /// Where the watch sits: on the first-person model's wrist.
        /// </summary>
        public Transform WatchPosition => _characterFirstPerson != null ? _characterFirstPerson.WatchPosition : null;

        public Transform CurrentCharacterPosition
        {
            get => _currentCharacterPosition != null ? _currentCharacterPosition : _playerCharacterPosition;
            set => _currentCharacterPosition = value;
        }

        /// <summary>
        /// True while a scripted animation (the intro, a revive) places and poses the character.
        /// </summary>
        public bool PlayingEventAnimation { get; set; }

        public event Action ShowLeftArm;
        public event Action HideLeftArm;

        IPlayer INeedPlayerComponent.Player => _player;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _currentCharacterPosition = _playerCharacterPosition;
            if (_characterFirstPerson != null)
                _characterFirstPerson.SetPlayer(player);
            if (_characterThirdPerson != null)
                _characterThirdPerson.SetPlayer(player);
        }

        /// <summary>
        /// The owner's watch button raises the left arm with the watch while held, and lowers it when let go.
        /// </summary>
        private void Update()
        {
            if (_player == null || !_player.IsOwner)
                return;
            if (_player.Input.GetButton(RewiredAction.Watch))
                ShowLeftArm?.Invoke();
            else
                HideLeftArm?.Invoke();
        }

        private void LateUpdate()
        {
            if (_player == null || PlayingEventAnimation)
                return;

            RefreshPosition();
            RefreshRotation();
        }

        #region Placement
        public void RefreshPosition()
        {
            Transform target = CurrentCharacterPosition;
            if (target != null)
                transform.position = target.position;
        }

        public void RefreshRotation()
        {
            Transform target = CurrentCharacterPosition;
            if (target != null)
                transform.rotation = target.rotation;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        /// <summary>
        /// First person shows the arms and leaves only the body's shadow; third person shows the
        /// whole body, head included.
        /// </summary>
        public void SetCameraMode(PlayerCameraMode mode)
        {
            bool firstPerson = mode == PlayerCameraMode.First;
            if (_characterFirstPerson != null)
                _characterFirstPerson.SetRenderers(firstPerson);
            if (_characterThirdPerson != null)
            {
                _characterThirdPerson.SetSpyglassRenderers(firstPerson);
                _characterThirdPerson.SetHeadRenderers(!firstPerson, firstPerson);
            }
        }

        /// <summary>
        /// While looking through the spyglass the arms draw only their shadow and the left arm (with
        /// the watch) is away.
        /// </summary>
        public void SpyGlassRendering(bool enabled)
        {
            if (_characterFirstPerson != null)
                _characterFirstPerson.SetSpyglassRenderers(enabled);
            if (enabled)
                HideLeftArm?.Invoke();
            else
                ShowLeftArm?.Invoke();
        }
        #endregion

        #region Held item
        public void Hold(IPickupable pickupable)
        {
            _heldObject = pickupable;
            if (!BravaNia.IsNullOrDestroyed(_heldObject))
                SetItemRenderers(!_itemHidden);
        }

        public void HideCurrentItem()
        {
            _itemHidden = true;
            SetItemRenderers(false);
        }

        public void ShowCurrentItem()
        {
            _itemHidden = false;
            SetItemRenderers(true);
        }

        private void SetItemRenderers(bool enabled)
        {
            if (BravaNia.IsNullOrDestroyed(_heldObject))
                return;
            Renderer[] renderers = _heldObject.gameObject.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = enabled;
        }

        /// <summary>
        /// Keeps the arms out of their empty-handed (null) state while a charged shot is fired.
        /// </summary>
        public void NoNull(bool enabled)
        {
            SetBool("NoNull", enabled);
        }
        #endregion

        #region Animator parameters
        public void SetFloat(string name, float value)
        {
            foreach (Animator animator in Animators())
                animator.SetFloat(name, value);
        }

        public void SetBool(string name, bool value)
        {
            foreach (Animator animator in Animators())
                animator.SetBool(name, value);
        }

        public void SetInteger(string name, int value)
        {
            foreach (Animator animator in Animators())
                animator.SetInteger(name, value);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            foreach (Animator animator in Animators())
                animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
        }

        public void Moving(float inputX, float inputY)
        {
            SetFloat("InputX", inputX);
            SetFloat("InputY", inputY);
        }

        public void Jump()
        {
            foreach (Animator animator in Animators())
                animator.SetTrigger("Jump");
        }

        public void Fall_Land()
        {
            foreach (Animator animator in Animators())
                animator.SetTrigger("Land");
        }
        #endregion

        #region Animations
        public void PlayIdleAnimation(AnimationType type)
        {
            if (_animater != null)
                _animater.Play(type, null, 1f, 0f, true, AnimationBlendMode.Crossfade);
        }

        public void PlayIdleAnimation(string stateName)
        {
            CrossFade(stateName, FADE_TIME, 0, 0f);
        }

        public void PlayUseAnimation(string stateName, float speed)
        {
            if (_animater != null)
                _animater.Play(stateName, speed, true, 0);
            else
                CrossFade(stateName, FADE_TIME, 0, 0f);
        }

        /// <summary>
        /// Plays a scripted animation from its start on the base layer of both models.
        /// </summary>
        public void PlayEventAnimation(string stateName)
        {
            foreach (Animator animator in Animators())
                animator.Play(stateName, 0, 0f);
        }

        /// <summary>
        /// Plays a state by name; the handle runs for as long as that state's clip lasts (one frame
        /// when the clip is unknown).
        /// </summary>
        public CoroutineHandle PlayAnimation(string stateName)
        {
            CrossFade(stateName, FADE_TIME, 0, 0f);
            return Timing.RunCoroutine(Wait_Sequence(ClipLength(stateName)));
        }

        /// <summary>
        /// The ledge climb: plays the climb and, when it is over, lets Movement put the player on
        /// the ledge.
        /// </summary>
        public IEnumerator ClimbAnimation()
        {
            string stateName = _climbAnimation != null ? _climbAnimation.name : "CLIMB_LEDGE";
            foreach (Animator animator in Animators())
                animator.Play(stateName, 0, 0f);

            float duration = _climbAnimation != null ? _climbAnimation.length : CLIMB_TIME;
            float timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            _player?.Movement.FinishLedgeClimb();
        }

        private IEnumerator<float> Wait_Sequence(float duration)
        {
            yield return duration > 0f ? Timing.WaitForSeconds(duration) : 0f;
        }

        private float ClipLength(string stateName)
        {
            foreach (Animator animator in Animators())
            {
                RuntimeAnimatorController controller = animator.runtimeAnimatorController;
                if (controller == null)
                    continue;
                AnimationClip[] clips = controller.animationClips;
                for (int i = 0; i < clips.Length; i++)
                {
                    if (clips[i] != null && clips[i].name == stateName)
                        return clips[i].length;
                }
            }
            return 0f;
        }

        private IEnumerable<Animator> Animators()
        {
            if (_characterFirstPerson != null && _characterFirstPerson.AnimController != null)
                yield return _characterFirstPerson.AnimController;
            if (_characterThirdPerson != null && _characterThirdPerson.AnimController != null)
                yield return _characterThirdPerson.AnimController;
        }
        #endregion
    }
}

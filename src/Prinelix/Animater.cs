// The game's player of the first-person item animations (idle, use, charge, reload) named by AnimationType.
using System;
using System.Collections;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Plays the clip of an AnimationType on the character's animator, the clip's name being the
    /// animator state. Play returns a coroutine that ends when the clip has played out at the given
    /// speed from the given normalized time (backwards for a negative speed) and then calls
    /// onComplete; a type without a clip ends at once. The animator reads the speed from its
    /// AnimationSpeed parameter.
    /// </summary>
    public class Animater : MonoBehaviour
    {
        [Serializable]
        public class AnimationEntry
        {
            public AnimationType Type;
            public AnimationClip Clip;
        }

        private const float FADE_TIME = 0.1f;

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private AnimationEntry[] _animations = new AnimationEntry[0];
        [SerializeField]
        private AnimationClip _pickupAnimation;

        private AnimationType _currentAnimationType;

        /// <summary>
        /// The type of the last animation started by Play.
        /// </summary>
        public AnimationType CurrentAnimationType => _currentAnimationType;

        private Animator Animator
        {
            get
            {
                if (_animator == null)
                    _animator = GetComponentInChildren<Animator>();
                return _animator;
            }
        }

        public AnimationClip GetAnimation(AnimationType type)
        {
            for (int i = 0; i < _animations.Length; i++)
            {
                if (_animations[i] != null && _animations[i].Type == type)
                    return _animations[i].Clip;
            }
            return null;
        }

        public Coroutine Play(AnimationType type, Action onComplete = null, float speed = 1f, float normalizedTime = 0f, bool fade = false, AnimationBlendMode blendMode = AnimationBlendMode.None, int layer = 0)
        {
            _currentAnimationType = type;
            AnimationClip clip = GetAnimation(type);
            if (clip != null)
                PlayClip(clip.name, speed, normalizedTime, fade || blendMode == AnimationBlendMode.Crossfade, layer);

            float duration = 0f;
            if (clip != null && !Mathf.Approximately(speed, 0f))
            {
                float remaining = speed > 0f ? 1f - normalizedTime : normalizedTime;
                duration = clip.length * Mathf.Clamp01(remaining) / Mathf.Abs(speed);
            }
            return StartCoroutine(Play_Sequence(duration, onComplete));
        }

        /// <summary>
        /// Plays a clip by its state name, for moves that have no AnimationType (idle poses of
        /// vehicles and the like).
        /// </summary>
        public void Play(string stateName, float speed = 1f, bool fade = true, int layer = 0)
        {
            PlayClip(stateName, speed, 0f, fade, layer);
        }

        public void PlayPickupAnimation()
        {
            if (_pickupAnimation != null)
                PlayClip(_pickupAnimation.name, 1f, 0f, true, 0);
        }

        private void PlayClip(string stateName, float speed, float normalizedTime, bool fade, int layer)
        {
            Animator animator = Animator;
            if (animator == null || string.IsNullOrEmpty(stateName))
                return;

            animator.SetFloat("AnimationSpeed", speed);
            if (fade)
                animator.CrossFade(stateName, FADE_TIME, layer, normalizedTime);
            else
                animator.Play(stateName, layer, normalizedTime);
        }

        private IEnumerator Play_Sequence(float duration, Action onComplete)
        {
            float timer = 0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            onComplete?.Invoke();
        }
    }
}

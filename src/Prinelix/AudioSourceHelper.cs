/*
 * Plays clips through the AudioSource on the same object and stops whatever is playing first, so
 * only one clip sounds at a time. PlaySound takes a single clip, and PlaySoundRange picks one clip
 * at random from an array.
 */
using UnityEngine;

namespace Prinelix
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioSourceHelper : MonoBehaviour
    {
        private AudioSource _audio = null;

        /// <summary>
        /// The AudioSource is fetched on first access and then cached. RequireComponent guarantees
        /// one exists on this object.
        /// </summary>
        protected AudioSource Audio
        {
            get
            {
                if (_audio == null)
                {
                    _audio = GetComponent<AudioSource>();
                }

                return _audio;
            }
        }


        public void PlaySound(AudioClip clip)
        {
            if (clip == null)
                return;

            StopAudio();
            PlayClip(clip);
        }


        public void PlaySoundRange(AudioClip[] clips)
        {
            if (clips == null || clips.Length == 0)
                return;

            StopAudio();
            // Random.Range with int arguments excludes the upper bound, so with 3 clips the index
            // is 0, 1 or 2.
            PlayClip(clips[Random.Range(0, clips.Length)]);
        }


        private void PlayClip(AudioClip clip)
        {
            Audio.clip = clip;
            Audio.Play();
        }


        public void StopAudio()
        {
            Audio.Stop();
        }
    }
}

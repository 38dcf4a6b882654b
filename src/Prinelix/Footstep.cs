/*
 * Plays a surface-dependent footstep sound each time PlayFootstep is called, choosing an entry of
 * the serialized footstep array by index from the player's movement state. Water and ladder states
 * pick fixed entries. Grounded movement casts a ray down and picks by terrain height or physics
 * material name; any other state uses entry 0. Clips in the chosen entry are cycled in order, the
 * volume follows the player's speed, and PlayerMovement must be assigned first.
 */
using UnityEngine;

namespace Prinelix
{
    public class Footstep : MonoBehaviour
    {
        [System.Serializable]
        public class Footsteps
        {
            public string name;
            public AudioClip[] audioClips;
        }

        [SerializeField]
        private LayerMask rayCastMasks;

        [SerializeField]
        private Footsteps[] _foosteps;
        private Movement _playerMovement;
        private IAudioPlayer _audioPlayer;
        /// <summary>
        /// Cycle position shared by all entries; it wraps to 0 when it reaches the chosen entry's
        /// clip count.
        /// </summary>
        private int _clipIndex;
        private int _footstepIndex;

        public Movement PlayerMovement
        {
            get => _playerMovement; set => _playerMovement = value;
        }

        private void Awake()
        {
            _audioPlayer = AudioManager.GetAudioPlayer();
        }

        public void PlayFootstep(float intensity)
        {
            if (_playerMovement == null)
                return;

            // Entry 0 remains whenever no state below picks another, including steps while
            // airborne.
            _footstepIndex = 0;
            if (_playerMovement.InWater)
            {
                if (_playerMovement.isFloating)
                    _footstepIndex = 10;
                else
                    _footstepIndex = 11;
            }
            else if (_playerMovement.ClimbingLadder)
            {
                if (_playerMovement.activeLadder.isTree)
                    _footstepIndex = 9;
                else
                    _footstepIndex = 8;
            }
            else if (_playerMovement.grounded)
            {
                Footstep_Terrain();
            }            

            Play_Audio();
        }

        private void Play_Audio()
        {
            // The wrap happens before the volume check, so a step that turns out silent can still
            // rewind the cycle.
            if (_clipIndex >= _foosteps[_footstepIndex].audioClips.Length)
                _clipIndex = 0;

            // Speed times 7, clamped to 0..1. For example, speed 0.1 gives volume 0.7 and speed
            // 0.2 or more gives 1. Below about 0.007 the volume falls under 0.05 and the step is
            // skipped.
            float volume = Mathf.Clamp01(Mathf.Abs(_playerMovement.GetVelocity().magnitude * 7f));
            if (volume < 0.05f) return;
            AudioClip clip = _foosteps[_footstepIndex].audioClips[_clipIndex];

            var footstepHandle = _audioPlayer.Play3D(clip, transform.position, global::AudioMixerChannel.FX, global::AudioRollOffDistance.Near, AudioPlayMode.Single);
            _audioPlayer.GetAudioSource(footstepHandle).Volume = volume;
            // Advanced only after a clip plays, so skipped steps do not move the cycle.
            _clipIndex += 1;
        }
        private void Footstep_Terrain()
        {
            // Determine which material we are stepping on
            RaycastHit hit;
            // Casts 10 units down from the player's transform, ignoring triggers and layers
            // outside rayCastMasks; no hit leaves the index at 0.
            if (Physics.Raycast(_playerMovement.transform.position, Vector3.down, out hit, 10f, rayCastMasks.value, QueryTriggerInteraction.Ignore))
            {
                if (hit.collider.gameObject.CompareTag("Terrain"))
                {
                    // The character's bottom is its position minus half the controller height, and
                    // that world height picks the entry. For example, y 1.5 with height 2 gives
                    // 0.5, which falls in the 0.35 to 1.2 grass band.
                    float bottomOfPlayerPos = _playerMovement.transform.position.y - (_playerMovement.CharacterController.height / 2);
                    if (bottomOfPlayerPos < 0.05f)
                    {
                        _footstepIndex = 3; //Shore
                        return; 
                    }
                    else if (bottomOfPlayerPos < 0.35f)
                    {
                        _footstepIndex = 4; // Low Vegetation
                        return;
                    }
                    else if (bottomOfPlayerPos < 1.2f)
                    {
                        _footstepIndex = 5;  //Grass
                        return;
                    }
                    else if (bottomOfPlayerPos < 2f)
                    {
                        _footstepIndex = 6; // High Vegetation
                        return;
                    }
                    else
                    {
                        _footstepIndex = 7; // Sand
                        return;
                    }
                }
                else
                {
                    // Names are matched by substring in order, so a name containing both Wood and
                    // Metal counts as Wood. Flesh shares entry 3 with the shore band, and names
                    // matching none leave index 0.
                    string materialName = hit.collider.material.name;
                    
                    if (materialName.Contains("Wood"))
                        _footstepIndex = 0;
                    else if ((materialName.Contains("Rock")))
                        _footstepIndex = 1;
                    else if (materialName.Contains("Metal"))
                        _footstepIndex = 2;
                    else if (materialName.Contains("Flesh"))
                        _footstepIndex = 3;
                }
            }
        }
    }
}

/*
 * Flare projectile that detonates half a second after spawning. After that, once it finds terrain,
 * terrain objects or constructions within 25 units below, it turns kinematic and sinks slowly.
 * When its lifetime reaches 240 seconds or it drops below height zero, it stops its particles and
 * destroys itself five seconds later.
 */
using System.Collections;
using UnityEngine;

namespace Prinelix
{
    public class FlareGunProjectile : MonoBehaviour
    {
        [SerializeField] private GameObject     _explosion;
        [SerializeField] private GameObject     _smokeTrail;
        [SerializeField] private Rigidbody      _rigidbody;
        [SerializeField] private AudioClip      _explosionClip;

        private bool            _destroying;
        private float           _lifeTime;
        private bool            _detonated;
        private bool            _hovering;
        
        

        private void Start()
        {
            if( _rigidbody == null )
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
        }

        
        private void Update()
        {
            // On flare gun, the projectile explodes right away.
            // On the HandThrow, this code is needed, because the projectile would hover on the hand (authority client)
            // while the other players would continue to see it moving forward.
            if( !_detonated )
            {
                if( _lifeTime > 0.5f )
                {
                    _detonated = true;
                    Explode();
                }
            }
            
            _lifeTime += Time.deltaTime;

            if( !_detonated ) return;

            if( !_hovering )
            {
                // Checked only after detonation and until the first hit; a miss is tried again
                // every frame.
                if( Physics.Raycast( transform.position, Vector3.down, out RaycastHit hit, 25, ( 1 << Layers.TERRAIN ) | ( 1 << Layers.TERRAIN_OBJECTS ) | ( 1 << Layers.CONSTRUCTIONS ) ) )
                {
                    _hovering = true;
                    Hover();
                }
            }
            else
            {
                // Sinks 0.02 units per second while hovering.
                transform.position += Vector3.down * 0.02f * Time.deltaTime;
            }

            // Compared against _lifeTime, which adds up Time.deltaTime, so this is 240 seconds of
            // frame time.
            const float flareBurnoutMinutes = 4f * 60f;

            if( _lifeTime >= flareBurnoutMinutes || transform.position.y < 0 )
            {
                // The flag keeps the coroutine from starting again on later frames.
                if( !_destroying )
                {
                    _destroying = true;

                    StartCoroutine( "DestroyOverTime" );
                }
            }
        }

        
        private void Hover()
        {
            _rigidbody.isKinematic = true;
        }


        private void Explode()
        {
            // The explosion effect is shown only above height zero; the sound, the smoke shutdown
            // and the drag apply either way.
            if( transform.position.y > 0.0f) _explosion.SetActive( true );
            
            
            AudioManager.GetAudioPlayer().Play3D( _explosionClip, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single );
            
            ParticleSystem.EmissionModule emissionModule = _smokeTrail.GetComponent<ParticleSystem>().emission;
            emissionModule.enabled = false;

            // High drag slows the flare quickly after detonation.
            _rigidbody.drag = 4;
        }


        private IEnumerator DestroyOverTime()
        {
            // Stopping with true also stops child particle systems; the five-second wait lets
            // existing particles fade before the object is removed.
            _explosion.GetComponent<ParticleSystem>().Stop( true );
            yield return new WaitForSeconds(5);
            Destroy(this.gameObject);
        }
    }
}

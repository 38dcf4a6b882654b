/*
 * Scatters a set of rigid debris pieces outward on start. After seven seconds it freezes them,
 * turns off their colliders and sinks them slowly, then destroys the whole object at ten seconds.
 * Reset restores the pieces for reuse.
 */
using UnityEngine;

namespace Prinelix
{
    public class Gib : MonoBehaviour
    {
        [SerializeField]
        private float _explosionForce = 1f;
        
        [SerializeField]
        private Rigidbody[] _gibs;
        
        private float _timer;

        
        private void Start()
        {
            foreach( Rigidbody gib in _gibs )
            {
                // VelocityChange ignores mass, so each piece gets the same speed change from the
                // explosion.
                gib.AddExplosionForce( _explosionForce, transform.position, 0f, 0f, ForceMode.VelocityChange );
            }
        }


        private void Update()
        {
            _timer += Time.deltaTime;

            if( _timer > 7.0f )
            {
                foreach( Rigidbody gib in _gibs )
                {
                    // Checking the kinematic flag makes the freeze run only once per piece.
                    if( !gib.isKinematic )
                    {
                        gib.isKinematic = true;
                        gib.GetComponent<Collider>().enabled = false;
                    }

                    // Sinks 0.15 units per second between seven and ten seconds.
                    gib.transform.position += Vector3.down * Time.deltaTime * 0.15f;
                }

                if( _timer > 10.0f )
                {
                    Utilities.BravaNia.Destroy( gameObject );
                }
            }
        }
        
        
        public void Reset()
        {
            foreach( Rigidbody gib in _gibs )
            {
                gib.transform.localPosition = Vector3.zero;
                gib.GetComponent<Collider>().enabled = true;
                gib.isKinematic = false;
            }

            transform.position = Vector3.zero;

            _timer = 0f;
        }
    }
}

using UnityEngine;

namespace Prinelix
{
    /// <summary> This class emulates flickering a light source to look like it's on fire </summary>
    public class FireFlicker : MonoBehaviour
    {
        [SerializeField]
        private float _minIntensity;
        [SerializeField]
        private float _maxIntensity;

        private float _random;
        private Light  _light;
        

        //---------------------------------------------
        private void Start()
        {
            _light = GetComponent<Light>();
            // A random offset gives each light its own row of the noise field, so nearby fires do
            // not flicker in step.
            _random = Random.Range( 0f, int.MaxValue );
        }

        
        // Update is called once per frame
        private void Update() 
        {
            // Time × 5 sets the flicker speed. Lerp clamps its factor, so intensity stays between
            // min and max.
            float noise = Mathf.PerlinNoise( _random, Time.time * 5 );
            _light.intensity = Mathf.Lerp( _minIntensity, _maxIntensity, noise );
        }
    }
}

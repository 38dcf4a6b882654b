/*
 * Switches a platform's rigidbody to extrapolated interpolation on OnEnter and restores the
 * earlier mode on OnExit. Awake resolves the platform from the BaseObject, which must be an
 * InteractiveObject; otherwise Platform stays null and both calls return without doing anything.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

namespace Prinelix
{
    public class MovingPlatform : MonoBehaviour
    {
        #region Properties

        [SerializeField]                 [PREFAB_PROCESSOR_GetComponent]  private BaseObject _baseObject;
        
        private RigidbodyInterpolation _interpolation;

        public IDraggable Platform { get; private set; }
        public bool Calibrated { get; private set; }
        #endregion Properties

        #region Methods

        private void Awake()
        {
            if (_baseObject == null)
                _baseObject = GetComponent<BaseObject>();

            Platform = _baseObject as InteractiveObject;
        }

        public void OnEnter()
        {
            if (Platform.IsNullOrDestroyed())
                return;

            // Saved so that OnExit can put back whatever mode was set before, and Calibrated
            // records that the swap is in effect.
            _interpolation = Platform.rigidbody.interpolation;
            Platform.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
            Calibrated = true;
        }

        public void OnExit()
        {
            if (Platform.IsNullOrDestroyed())
                return;

            Platform.rigidbody.interpolation = _interpolation;
            Calibrated = false;
        }

        #endregion Methods
    }
}

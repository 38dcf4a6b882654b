/*
 * Exposes a serialized TMP label adapter only through the ILabelViewAdapter interface.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class StorageLabelViewAdapter : MonoBehaviour
    {
        #region Fields

        [SerializeField] private TMPLabelViewAdapter _label;

        #endregion

        #region Properties

        public ILabelViewAdapter Label
        {
            get { return _label; }
        }

        #endregion
    }
}

/*
 * Category header that exposes its Inspector-assigned TMP label and subheadings container through
 * interfaces, along with its own transform. Unassigned fields read as null.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class TMPInputMapCategoryHeader : MonoBehaviour, IInputMapCategoryHeader {
        [SerializeField]
        private TMPLabelViewAdapter _label;
        [SerializeField]
        private GameObjectViewAdapter _subheadingsContainer;

        public ILabelViewAdapter Label { get { return _label; } }
        public IGameObjectViewAdapter SubheadingsContainer { get { return _subheadingsContainer; } }

        Transform IInputMapCategoryHeader.transform { get { return base.transform; } }
    }
}

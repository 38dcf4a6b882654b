/*
 * Option category header that exposes its Inspector-set label and the container holding its
 * elements. Id is a plain value that the owner assigns.
 */
using UnityEngine;

namespace Prinelix.UI {
    public class TMPOptionCategoryHeader : ViewAdapterBase, IOptionCategoryHeader {
        [SerializeField]
        private TMPLabelViewAdapter _label;
        [SerializeField]
        private Transform _elementsContainer;

        public ILabelViewAdapter Label { get { return _label; } }
        public Transform ElementsContainer { get { return _elementsContainer; } }
        public int Id { get; set; }

        Transform IOptionCategoryHeader.transform { get { return base.transform; } }
    }
}

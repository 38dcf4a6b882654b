/*
 * Exposes the serialized parts of one inventory radial element through interface-typed getters:
 * the filled icon, a depleted copy, and the quantity group with its label, which Format writes.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class UInventoryRadialMenuElementViewAdapter : ViewAdapterBase, IRadialMenuElementViewAdapter
    {
        [SerializeField]
        private SelectableBase _selectable;
        [SerializeField]
        private UFilledImageViewAdapter _image;
        [SerializeField]
        private UImageViewAdapter _depletedImage;
        [SerializeField]
        private GameObject _quantityGroup;
        [SerializeField]
        private TMPLabelViewAdapter _quantityLabel;

        public SelectableBase Selectable { get { return _selectable; } }
        /// <summary>
        /// A filled image, so Format can set its Fill to the health fraction.
        /// </summary>
        public IFilledImageViewAdapter Image { get { return _image; } }
        public IImageViewAdapter DepletedImage { get { return _depletedImage; } }
        public GameObject QuantityGroup { get { return _quantityGroup; } }
        public ILabelViewAdapter QuantityLabel { get { return _quantityLabel; } }
    }
}

/*
 * Keeps a label in step with a storage's name by subscribing to StorageNameChanged in Start and
 * writing each new name into the view's label.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class StorageLabelPresenter : MonoBehaviour
    {
        [SerializeField]
        private StorageLabelViewAdapter _view;
        [SerializeField]
        private Prinelix.Crafting.Interactive_STORAGE _storage;

        private void Start()
        {
            _storage.StorageNameChanged += Storage_StorageNameChanged;
        }

        /// <summary>
        /// Unsubscribing stops the storage from calling into this presenter after it is destroyed;
        /// the label keeps its text until a change arrives.
        /// </summary>
        private void OnDestroy()
        {
            _storage.StorageNameChanged -= Storage_StorageNameChanged;
        }

        private void Storage_StorageNameChanged(string name)
        {
            _view.Label.Text = name;
        }
    }
}

/*
 * Shows and hides the About panel's GameObject in step with the Visible flag kept by its base
 * view.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class UAboutView : AboutMenuView
    {
        [SerializeField]
        private GameObject _panel;

        [SerializeField]
        private Transform _categoriesContainer;

        public override Transform CategoriesContainer => _categoriesContainer;

        #region Lifecycle
        /// <summary>
        /// Visible starts from whether the panel was active in the scene.
        /// </summary>
        private void Awake()
        {
            Visible = _panel.activeSelf;
        }

        /// <summary>
        /// Runs the base Show first, then sets the panel active to whatever Visible holds
        /// afterwards.
        /// </summary>
        public override void Show()
        {
            base.Show();
            _panel.SetActive(Visible);
        }

        public override void Hide()
        {
            base.Hide();
            _panel.SetActive(Visible);
        }
        #endregion
    }
}

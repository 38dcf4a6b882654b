/*
 * Singleton that keeps every registered LodController. Before each cull of a camera tagged
 * MainCamera or PlayerCamera, it runs UpdateLodGroup on all of them, so Lod visibility follows the
 * camera being culled. LOD_BIAS is reloaded from the draw-distance option at start and whenever
 * options are applied. The value scales every controller's culling distances. With several tagged
 * cameras, the renderer states left behind are those of the last camera evaluated.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;
    using Events;

    public class LodManager : Singleton<LodManager>
    {
        /// <summary>
        /// Multiplies every culling distance. Example: at 0.75, a Lod with culling distance 100
        /// hides beyond 75.
        /// </summary>
        public static float LOD_BIAS = 1.0f;

        private readonly List<LodController> _lodControllers = new List<LodController>();

        private void Start()
        {
            Camera.onPreCull += this.Camera_OnPreCull;
            EventManager.AddListener<OptionsAppliedEvent>(this.EventManager_OptionsApplied);
            this.LoadOptions();
        }

        protected override void OnDestroy()
        {
            Camera.onPreCull -= this.Camera_OnPreCull;
            EventManager.RemoveListener<OptionsAppliedEvent>(this.EventManager_OptionsApplied);
            base.OnDestroy();
        }

        private void EventManager_OptionsApplied(OptionsAppliedEvent e)
        {
            this.LoadOptions();
        }

        /// <summary>
        /// NEAR gives 0.75, FAR 0.9 and VERY_FAR 1. Any other value keeps the previous bias.
        /// </summary>
        private void LoadOptions()
        {
            switch (Options.GraphicsSettings.DrawDistance)
            {
                case Quality_DrawDistance.NEAR: LOD_BIAS = 0.75f; break;
                case Quality_DrawDistance.FAR: LOD_BIAS = 0.9f; break;
                case Quality_DrawDistance.VERY_FAR: LOD_BIAS = 1f; break;
            }
        }

        private void Camera_OnPreCull(Camera camera)
        {
            // Cameras without either tag are skipped, so they do not change Lod visibility.
            if (camera == null || (!camera.CompareTag("MainCamera") && !camera.CompareTag("PlayerCamera")))
                return;

            this.Do(camera);
        }

        public void Add(LodController controller)
        {
            this._lodControllers.Add(controller);
        }

        public void Remove(LodController controller)
        {
            this._lodControllers.Remove(controller);
        }

        public void Do(Camera camera)
        {
            for (int i = 0; i < this._lodControllers.Count; i++)
                this._lodControllers[i].UpdateLodGroup(camera);
        }
    }
}

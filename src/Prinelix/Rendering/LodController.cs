/*
 * Per-object level-of-detail controller. It registers with LodManager, which calls UpdateLodGroup
 * for each tagged camera before culling. Each Lod is shown only while the camera distance lies
 * between the previous Lod's culling distance and its own, both scaled by LodManager.LOD_BIAS. On
 * Start, unless its scope is zero or Manual, it looks up an existing impostor in the world zone or
 * creates one from its last Lod's renderers. That impostor's Lod is appended after the object's
 * own Lods. When dithering is on, the last active Lod fades out over the final stretch of its
 * range.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;
    using Sirenix.Utilities;
    using Utilities;

    public class LodController : MonoBehaviour, IImpostorParent
    {
        public const int MAX_LOD_CULLING_DISTANCE = 100;

        [SerializeField]
        private LodGroup _lodGroup = new LodGroup();
        [PREFAB_PROCESSOR_GetComponent, SerializeField]
        private ImpostorBase _impostor;
        [SerializeField]
        private ImpostorMode _mode;

        [SerializeField]
        private ImposterScope _scope;
        [SerializeField]
        private int _id;

        /// <summary>
        /// Culling distance given to a non-terrain impostor's Lod.
        /// </summary>
        [SerializeField]
        private int _localImpostorCullingDistance = 200;

        [SerializeField, Tooltip("Will only apply to objects without a terrain impostor lod.")]
        private bool _dither;
        [Tooltip("Length of dither fade. Used by last lod renderer /or impostor.")]
        [SerializeField]
        private float _ditherFadeWidth = 7;

        public LodGroup LodGroup => this._lodGroup;
        public ImpostorBase Impostor => this._impostor;
        public ImpostorMode Mode => this._mode;
        public ImposterScope Scope => this._scope;
        int IImpostorParent.Id => this._id;
        Vector3 IImpostorParent.Position => this.transform.position;
        Quaternion IImpostorParent.Rotation => this.transform.rotation;
        GameObject IImpostorParent.gameObject => this.gameObject;
        /// <summary>
        /// The last Lod's renderers, or null when the group has no Lods.
        /// </summary>
        IList<Renderer> IImpostorParent.Renderables => this._lodGroup.Lods.LastOrDefault_NonAlloc()?.Renderers;

        /// <summary>
        /// During level loading only FindImpostor is deferred to after loading, and no impostor is
        /// created on that path.
        /// </summary>
        private void Start()
        {
            LodManager.Instance?.Add(this);
            if (this._scope == 0 || this._scope.HasFlag(ImposterScope.Manual))
                return;

            if (LevelLoader.IsLoading(gameObject))
                LevelLoader.CurrentLoader.PostLoading.Add(this.FindImpostor);
            else
            {
                this.FindImpostor();
                if (this._impostor == null)
                    this.CreateImpostor();
            }
        }

        private void OnDestroy()
        {
            LodManager.Instance?.Remove(this);
        }

        /// <summary>
        /// Replaces this group's Lods with the child's own Lod objects. The existing impostor's Lod
        /// is then re-added at the end, so it stays the farthest level.
        /// </summary>
        public void AdoptLodGroup(LodGroup lodGroup)
        {
            this._lodGroup.Lods.Clear();
            this._lodGroup.Lods.AddRange(lodGroup.Lods);

            if (this._impostor != null)
                this._lodGroup.Lods.Add(this._impostor.Lod);
        }

        /// <summary>
        /// The ranges are open at both ends and assume ascending culling distances. Example: Lods
        /// at 20 and 50, an impostor at 200 and a bias of 0.75 give ranges 0 to 15, 15 to 37.5 and
        /// 37.5 to 150. At distance 40 only the impostor is shown, and at exactly 15 nothing is.
        /// Dither example: a range end of 150 and a width of 7 start the fade at 143, so a distance
        /// of 146.5 gives a value of 0.5.
        /// </summary>
        public void UpdateLodGroup(Camera camera)
        {
            var distanceToCamera = (camera.transform.position - this.transform.position).magnitude;
            Lod previousLod = null;
            for (var i = 0; i < this._lodGroup.Lods.Count; i++)
            {
                var lod = this._lodGroup.Lods[i];

                // culling distances
                var lodMinValue = (previousLod?.CullingDistance ?? 0) * LodManager.LOD_BIAS;
                var lodMaxValue = lod.CullingDistance * LodManager.LOD_BIAS;
                var lodValueMin = distanceToCamera > lodMinValue;
                var lodValueMax = distanceToCamera < lodMaxValue;
                var setActive = lodValueMin && lodValueMax;

                lod.SetActive(setActive);
                if (this._dither && lod.Active && this._lodGroup.Lods.IsLast(i))
                {
                    var ditherWidth = Mathf.Min(this._ditherFadeWidth, lodMaxValue);
                    var ditherStart = lodMaxValue - ditherWidth;
                    var value = Mathf.Clamp01((distanceToCamera - ditherStart) / ditherWidth);
                    lod.Crossfade(value);
                }

                previousLod = lod;
            }
        }

        private void FindImpostor()
        {
            if (this._impostor != null)
            {
                Debug.LogError("We have impostor.", this.gameObject);
                return;
            }

            // Impostors are found in the zone covering this object's position.
            var zone = StrandedWorld.GetZone(this.transform.position);
            var impostor = zone.FindImpostor(this.gameObject);
            if (impostor != null)
                this.AdoptImpostor(impostor);
        }

        /// <summary>
        /// Renderables are read before AdoptImpostor appends the impostor Lod, so the impostor
        /// receives the object's own last Lod.
        /// </summary>
        private void CreateImpostor()
        {
            if (this._impostor != null)
            {
                Debug.LogError("We have impostor.", this.gameObject);
                return;
            }

            var zone = StrandedWorld.GetZone(this.transform.position);
            var impostor = zone.CreateImpostor(this._id, this.transform.position, this.transform.rotation);
            if (impostor != null)
            {
                impostor.SetRenderables(((IImpostorParent)this).Renderables);
                this.AdoptImpostor(impostor);
            }
        }

        /// <summary>
        /// Terrain-scope impostors get a culling distance of 1000; others get the local distance.
        /// The impostor Lod is appended last.
        /// </summary>
        private void AdoptImpostor(ImpostorBase impostor)
        {
            this._impostor = impostor;
            this._impostor.Lod.IsImpostor = true;

            this._impostor.Lod.CullingDistance = this._scope.HasFlag(ImposterScope.Terrain) ? 1000 : this._localImpostorCullingDistance;
            this._lodGroup.Lods.Add(this._impostor.Lod);
        }

        /// <summary>
        /// Manual scope skips the check. Otherwise each culling distance must be above 0 and at
        /// most MAX_LOD_CULLING_DISTANCE, and the first failure writes the message and returns
        /// false.
        /// </summary>
        private bool ValidateLodGroup(LodGroup lodGroup, ref string errorMessage)
        {
            if (this._scope.HasFlag(ImposterScope.Manual))
                return true;

            foreach (var lod in lodGroup.Lods)
            {
                if (lod.CullingDistance <= 0 || lod.CullingDistance > MAX_LOD_CULLING_DISTANCE)
                {
                    errorMessage = string.Format("Lod culling distances must be between 0-{0} units.", MAX_LOD_CULLING_DISTANCE);
                    return false;
                }
            }

            return true;
        }

        private bool CheckTerrain()
        {
            return this._scope.HasFlag(ImposterScope.Terrain);
        }

        /// <summary>
        /// Dynamic mode switches the id to ImpostorManager.DYNAMIC_ID, which selects the dynamic
        /// path in ImpostorManager.Pop.
        /// </summary>
        private void UpdateMode()
        {
            if (this._mode == ImpostorMode.Dynamic)
                this._id = ImpostorManager.DYNAMIC_ID;
        }

        /// <summary>
        /// Edits the shared materials of the last Lod, so the change reaches every renderer that
        /// uses those materials. The distance crossfade keyword is turned off in both branches.
        /// </summary>
        private void UpdateDitherMode()
        {
            var lod = this._lodGroup.Lods.LastOrDefault_NonAlloc();
            if (lod != null)
            {
                for (var i = 0; i < lod.Renderers.Length; i++)
                {
                    var material = lod.Renderers[i].sharedMaterial;
                    if (this._dither)
                    {
                        material.EnableKeyword("LOD_FADE_CROSSFADE");
                        material.DisableKeyword("_ENABLE_DISTANCE_CROSSFADE");
                        if (material.HasProperty("_DitherMode"))
                            material.SetInt("_DitherMode", 1);
                    }
                    else
                    {
                        material.DisableKeyword("LOD_FADE_CROSSFADE");
                        material.DisableKeyword("_ENABLE_DISTANCE_CROSSFADE");
                        if (material.HasProperty("_DitherMode"))
                            material.SetInt("_DitherMode", 0);
                    }
                }
            }
        }
    }
}

/*
 * A placement preview for a craftable. Initialize disables every collider, builds the preview mesh
 * from tinted copies of the craftable's materials, and activates the one ghost collider that
 * matches the craftable's collider type. Colliding then reports that collider's state. The ghost's
 * own material copies are destroyed when replaced or when the object is destroyed. Awake registers
 * child ghost colliders by type and makes them ignore the player proximity sphere.
 */
using System.Collections.Generic;
using Prinelix.Rendering;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Ghost : MonoBehaviour
    {
        [SerializeField]
        private Material _material = null;
        [SerializeField]
        private InstancingData _instancingData = null;
        [SerializeField]
        private InstancedMeshRenderer _renderer = null;
        [SerializeField]
        private BoxCollider _universalCollider = null;
        [SerializeField]
        private SphereCollider _playerProximityCollider = null;
        
        /// <summary>
        /// Holds one ghost collider per type. Duplicate types among the children make Awake throw,
        /// because Dictionary.Add rejects repeated keys.
        /// </summary>
        private Dictionary<GhostCollider.ColliderType, GhostCollider> _ghostColliders = new Dictionary<GhostCollider.ColliderType, GhostCollider>();
        private GhostCollider _activeCollider;
        /// <summary>
        /// These are owned copies created by CreateGhostMaterials, and they are destroyed before
        /// being replaced.
        /// </summary>
        private Material[] _materials;
        public bool Colliding => _activeCollider?.Colliding ?? false;


        private void Awake()
        {
            _renderer.IsStatic = false;
            
            // Includes inactive children, so colliders that start disabled are still registered.
            foreach (GhostCollider ghostCollider in GetComponentsInChildren<GhostCollider>(true))
            {
                if (ghostCollider.Colliders != null)
                {
                    foreach (Collider collider in ghostCollider.Colliders)
                    {
                        Physics.IgnoreCollision(_playerProximityCollider, collider);
                    }
                }

                _ghostColliders.Add(ghostCollider.Type, ghostCollider);
            }
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            CleanupGhostMaterials();
        }

        public bool Initialize(ICraftable craftable)
        {
            DisableAllColliders();

            InitializeGhostProxy(craftable);
            InitializeCollider(craftable);

            return true;
        }

        public void SetHighlightColor(Color color)
        {
            // The highlight and rim colors both get the same color, converted to linear space.
            _renderer.SetMaterialsColor("_HighlightColor", color.linear);
            _renderer.SetMaterialsColor("_HighlightRimColor", color.linear);
        }

        private void InitializeGhostProxy(ICraftable craftable)
        {
            ICraftingMaterialProvider materialProvider = craftable as ICraftingMaterialProvider;
            
            if (materialProvider != null)
            {
                // Craftables that provide materials use the shared instancing data for their
                // material type, keeping its mesh and all of its matrices.
                IInstancedMeshData data = _instancingData.GetInstancingData(materialProvider.MaterialsType);
                
                Material[] materials = data.GetMaterials();
                Material[] ghostMaterials = CreateGhostMaterials(materials);
                
                _renderer.SetData(new InstancedMeshData(data.GetMesh(), ghostMaterials, data.GetMatrices()));
            }
            else
            {
                Material[] materials = craftable.GhostMaterials;
                Material[] ghostMaterials = CreateGhostMaterials(materials);
                
                // Otherwise the craftable's own ghost mesh is drawn once at the identity
                // transform.
                _renderer.SetData(new InstancedMeshData(craftable.GhostMesh, ghostMaterials, new Matrix4x4[]{ Matrix4x4.identity }));
            }

            // One instance is drawn for each matrix in the data just set.
            _renderer.DrawCount = _renderer.Data.GetMatrices().Length;
        }

        private void CleanupGhostMaterials()
        {
            if (_materials == null || _materials.Length == 0) { return; }

            for (int i = 0; i < _materials.Length; i++) { PrinelixTeam.Destroy(_materials[i]); }
            
            _materials = null;
        }
        
        private Material[] CreateGhostMaterials(Material[] materials)
        {
            // The previous copies are freed first, so repeated Initialize calls leave no materials
            // behind.
            CleanupGhostMaterials();
            
            _materials = new Material[materials.Length];
            
            for (int i = 0; i < materials.Length; i++)
            {
                // Each copy starts from the ghost base material and takes only the source's main
                // and bump textures.
                _materials[i] = new Material(_material);
                
                Texture mainTexture = materials[i].GetTexture("_MainTex");
                Texture bumpTexture = materials[i].GetTexture("_BumpMap");
                
                if (mainTexture != null) { _materials[i].SetTexture("_MainTex", mainTexture); }
                // The source's _BumpMap is written into the ghost's _BumpTex property.
                if (bumpTexture != null) { _materials[i].SetTexture("_BumpTex", bumpTexture); }
            }
            
            return _materials;
        }

        private void InitializeCollider(ICraftable craftable)
        {
            // If no collider matches, _activeCollider becomes null and no collider is activated.
            _ghostColliders.TryGetValue(craftable.ColliderType, out _activeCollider);
            if (_activeCollider == null) { return; }

            switch (craftable.ColliderType)
            {
                case GhostCollider.ColliderType.Custom:
                    break;
                
                case GhostCollider.ColliderType.Universal:
                    // The universal collider is sized to the renderer's bounds, so this must run
                    // after InitializeGhostProxy has set the data.
                    Bounds bounds = _renderer.GetBounds();
                    BoxCollider collider = _activeCollider.GetComponent<BoxCollider>();
                    collider.center = bounds.center;
                    collider.size = bounds.size;
                    break;
                
                default:
                    break;
            }

            // The active collider takes the craftable's tag.
            _activeCollider.gameObject.tag = craftable.gameObject.tag;
            _activeCollider.gameObject.SetActive(true);
        }

        public void IgnoreCollider(Collider collider, bool ignore)
        {
            _activeCollider?.IgnoreCollider(collider, ignore);
        }
        
        private void DisableAllColliders()
        {
            // The universal box is switched off directly, alongside every registered ghost
            // collider.
            _universalCollider.gameObject.SetActive(false);
            
            foreach (KeyValuePair<GhostCollider.ColliderType, GhostCollider> ghostCollider in _ghostColliders)
            {
                ghostCollider.Value.gameObject.SetActive(false);
            }
        }
    }
}

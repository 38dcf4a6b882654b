/*
 * Draws every fish of one school with a single instanced draw call per frame, using a matrix list
 * supplied by the simulation. Each LateUpdate first recomputes visibility from the current bounds.
 * If a mesh, material and matrices are set and the renderer is active and visible, it then refits
 * the bounds around the instance positions and issues the draw. FlockFish reads IsVisible to
 * decide whether to simulate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace Prinelix
{
    public class FlockFishRenderer : FishRendererBase
    {
        [SerializeField] private Color[] _colors;
        
        private Mesh _mesh;
        private Material _material;
        private List<Matrix4x4> _matrices;
        private bool _visible;
        private bool _active = true;

        public override Bounds Bounds => _bounds;

        private Bounds _bounds;

        private MaterialPropertyBlock _propertyBlock;
        protected MaterialPropertyBlock PropertyBlock
        {
            get
            {
                if(_propertyBlock == null) _propertyBlock = new MaterialPropertyBlock();
                return _propertyBlock;
            }
        }

        private void Start()
        {
            if (_colors != null && _colors.Length > 0)
            {
                // One random colour from _colors is chosen at start and shared by every instance
                // drawn with this property block.
                PropertyBlock.SetColor("_Color", _colors[UnityEngine.Random.Range(0, _colors.Length)]);
            }
        }

        public override void SetActive(bool active)
        {
            _active = active;
            if (_active)
            {
                // On activation the bounds are reset to a 3-unit box at the object, so the
                // visibility test has a region before any matrices arrive.
                _bounds.center = transform.position;
                _bounds.size = Vector3.one * 3f;
            }
        }

        public override void SetMesh(Mesh mesh)
        {
            _mesh = mesh;
        }

        public override void SetMaterial(Material material)
        {
            _material = material;
            // Writes CullingDistance into the material's _DitherDistance property, modifying the
            // material object that was passed in.
            _material.SetFloat("_DitherDistance", CullingDistance);
        }

        public override void SetMatrices(List<Matrix4x4> matrices)
        {
            // Stores the caller's list rather than a copy, so in-place changes made by the caller
            // show up in the next draw.
            _matrices = matrices;
        }

        public override bool IsVisible()
        {
            return _visible;
        }

        private void LateUpdate()
        {
            // Computed before the early return, so IsVisible stays current even when nothing is
            // drawn; the bounds it tests come from the previous frame's DoBounds.
            _visible = Cameras.IsVisible(Bounds) && !Cameras.IsCulled(transform.position, CullingDistance);
            
            if (_mesh == null || _material == null || _matrices == null || !_active || !_visible) return;
            
            DoBounds();
            DoRender();
        }

        private void DoBounds()
        {
            var center = Vector3.zero;
            for (int i = 0; i < _matrices.Count; i++)
            {
                var m = _matrices[i];
                var position = (Vector3)m.GetColumn(3);
                center += position;
            }
            // The centre is the mean instance position; for example, fish at (0,0,0) and (4,0,0)
            // give (2,0,0). The zero-size box placed there is then grown to enclose every fish.
            center /= _matrices.Count;
            _bounds.center = center;
            _bounds.size = Vector3.zero;
            for (int i = 0; i < _matrices.Count; i++)
            {
                _bounds.Encapsulate((Vector3)_matrices[i].GetColumn(3));
            }
        }

        private void DoRender()
        {
            // Draws submesh 0 only, on the object's layer, with shadow casting and receiving taken
            // from the base class flags.
            Graphics.DrawMeshInstanced(_mesh, 0, _material, _matrices, PropertyBlock, 
                CastShadows ? ShadowCastingMode.On : ShadowCastingMode.Off, ReceiveShadows, gameObject.layer);
        }
    }
}

/*
 * Draws many copies of one mesh from a shared data object, placing each copy by its stored matrix
 * relative to this object's transform. SetData stores the data and sizes a world-matrix cache;
 * static renderers fill that cache once there, while others refresh it every Update for the first
 * DrawCount instances before drawing. DrawCount sets how many instances are shown, zero stops
 * drawing, and the same cache feeds instanced draws into a command buffer.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Rendering
{
    public class InstancedMeshRenderer : MonoBehaviour
    {
        [SerializeField] private bool _isStatic;

        public IInstancedMeshData Data { get; protected set; }

        public bool IsStatic
        {
            get => _isStatic;
            set => _isStatic = value;
        }

        public int DrawCount { get; set; }

        private Material[] _materials;
        private Matrix4x4[] _matrices;

        public void SetData(IInstancedMeshData data)
        {
            Data = data;
            var matrices = Data.GetMatrices();
            // Reallocated only when the instance count changes; otherwise reused and, for
            // non-static renderers, left holding old values until the next Update.
            if (_matrices == null || _matrices.Length != matrices.Length)
            {
                _matrices = new Matrix4x4[matrices.Length];
            }
            if (IsStatic)
            {
                for (int i = 0; i < matrices.Length; i++)
                {
                    // Bakes the transform in now, so later moves of the object don't move static
                    // instances. Example: object at (0,5,0) and an instance translated by (1,0,0),
                    // no rotation or scale, gives (1,5,0).
                    _matrices[i] = transform.localToWorldMatrix * matrices[i];
                }
            }
        }

        public Bounds GetBounds(int instanceCount = -1)
        {
            var bounds = Data.GetMesh().bounds;
            var matrices = Data.GetMatrices();
            Bounds newBounds = new Bounds();

            // -1 means every matrix; other values are clamped, so 4 of 10 gives 4 and 20 of 10
            // gives 10. Only the mesh bounds' min and max corners are moved, in the stored
            // matrices' space rather than world space.
            int count = instanceCount == -1? matrices.Length : Mathf.Min(instanceCount, matrices.Length);
            for (int i = 0; i < count; i++)
            {
                Matrix4x4 mat = matrices[i];
                newBounds.Encapsulate(mat.MultiplyPoint3x4(bounds.min));
                newBounds.Encapsulate(mat.MultiplyPoint3x4(bounds.max));
            }

            return newBounds;
        }

        private void Update()
        {
            if (Data == null || DrawCount == 0)
                return;

            if (IsStatic == false)
            {
                var matrices = Data.GetMatrices();

                int count = Mathf.Min(DrawCount, matrices.Length);
                for (int i = 0; i < count; i++)
                {
                    Matrix4x4 mat = matrices[i];
                    _matrices[i] = transform.localToWorldMatrix * mat;
                }
            }
            Render();
        }

        /// <summary>
        /// Sets a color property of each material to a certain value.
        /// <para>Does nothing if the mesh data is not valid.</para>
        /// </summary>
        /// <param name="colorName">Name of the color property</param>
        /// <param name="c">Which color to set</param>
        public void SetMaterialsColor(string colorName, Color c)
        {
            if(Data.IsValid())
            {
                foreach (Material material in Data.GetMaterials())
                    material.SetColor(colorName, c);
            }
        }

        public void Render()
        {
            if (Data == null || DrawCount == 0)
                return;

            var mesh = Data.GetMesh();
            var materials = Data.GetMaterials();

            int count = Mathf.Min(DrawCount, _matrices.Length);
            for (int i = 0; i < count; i++)
            {
                for (int submeshIndex = 0; submeshIndex < mesh.subMeshCount; submeshIndex++)
                {
                    // Graphics.DrawMesh draws for the current frame only, hence the call every
                    // Update; materials needs at least one entry per submesh.
                    Graphics.DrawMesh(mesh, _matrices[i], materials[submeshIndex], Layers.INTERACTIVE_OBJECTS, null, submeshIndex);
                }
            }
        }

        public void RenderToBufferInstanced(UnityEngine.Rendering.CommandBuffer buffer, int submeshIndex, Material material)
        {
            var mesh = Data.GetMesh();
            int count = Mathf.Min(DrawCount, _matrices.Length);
            buffer.DrawMeshInstanced(mesh, submeshIndex, material, 0, _matrices, count);
        }


        protected virtual void OnDestroy() { }


    }
}

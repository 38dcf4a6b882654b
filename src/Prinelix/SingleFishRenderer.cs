/*
 * Draws one fish with a single renderer: mesh and material go to the provider and renderer, and
 * each tick caches whether it is both visible and not culled by distance.
 */
using System.Collections.Generic;
using Prinelix.Rendering;
using UnityEngine;

namespace Prinelix
{
	public class SingleFishRenderer : FishRendererBase, ITick
	{
		[SerializeField]
		private MeshProviderBase _meshProvider;

		[SerializeField]
		private Renderer _meshRenderer;

		bool ITick.Active { get { return isActiveAndEnabled; } }

		bool _visible;

		public override Bounds Bounds { get { return _meshRenderer.bounds; } }

		private void Awake()
		{
			_meshRenderer.shadowCastingMode = CastShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
			Ticker.Instance.Add( this );
		}

		private void OnDestroy()
		{
			// The null-conditional skips removal when no Ticker instance remains.
			Ticker.Instance?.Remove( this );
		}

		public override void SetMesh( Mesh mesh )
		{
			_meshProvider.SharedMesh = mesh;
		}

		public override void SetMaterial( Material material )
		{
			_meshRenderer.sharedMaterial = material;
		}

		public override void SetMatrices( List<Matrix4x4> matrices )
		{

		}

		public override void SetActive( bool active )
		{
			_meshRenderer.enabled = active;
		}

		public override bool IsVisible()
		{
			return _visible;
		}

		void ITick.Tick()
		{
			// Requires Unity's renderer visibility and Cameras.IsCulled to pass at
			// CullingDistance; IsVisible returns the value from the last tick.
			_visible =  _meshRenderer.isVisible && !Cameras.IsCulled( transform.position, CullingDistance );
		}
	}
}

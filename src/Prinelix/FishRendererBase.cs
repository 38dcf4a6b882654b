/*
 * Defines the contract a fish renderer must meet: it reports bounds, takes a mesh, material and
 * matrices, can be switched on or off, and reports visibility. Inspector values for culling
 * distance and shadows reach subclasses only through read-only protected properties.
 */
using System.Collections.Generic;
using Prinelix.Rendering;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	public abstract class FishRendererBase : MonoBehaviour
	{
		[SerializeField]
		private float _cullingDistance;

		[SerializeField]
		private bool _castShadows;

		[SerializeField]
		private bool _receiveShadows;

		public abstract Bounds Bounds { get;}

		public abstract void SetMesh( Mesh mesh );
		public abstract void SetMaterial( Material material );
		public abstract void SetMatrices( List<Matrix4x4> matrices );
		public abstract void SetActive( bool active );
		public abstract bool IsVisible();

		/// <summary>
		/// SingleFishRenderer reads CastShadows in Awake and CullingDistance on every tick.
		/// </summary>
		protected float CullingDistance { get { return _cullingDistance; } }
		protected bool CastShadows { get { return _castShadows; } }
		protected bool ReceiveShadows { get { return _receiveShadows; } }
	}
}

// The game's view adapter contract over a Transform (TransformViewAdapter, NullTransformViewAdapter).
using UnityEngine;

namespace Prinelix.UI
{
	/// <summary>
	/// Position and rotation of a view's transform, world and local, and its parenting.
	/// </summary>
	public interface ITransformViewAdapter
	{
		#region Properties

		Transform Transform { get; }
		Vector3 Position { get; set; }
		Quaternion Rotation { get; set; }
		Vector3 LocalPosition { get; set; }
		Quaternion LocalRotation { get; set; }

		#endregion

		#region Methods

		void SetParent(ITransformViewAdapter transform, bool worldPositionStays);

		#endregion
	}
}

/*
 * Holds a fixed position and rotation for attaching. The Transform constructor copies the
 * transform's world pose once, so later movement of that transform isn't followed, and IsKinematic
 * always returns true.
 */
using System;
using UnityEngine;
namespace Prinelix
{
	[Serializable]
	public struct StaticAttachingAnchor : IAttachingAnchor
	{
		[SerializeField]
		private Vector3 _position;
		[SerializeField]
		[EulerAngles]
		private Quaternion _rotation;
		public StaticAttachingAnchor(Vector3 position, Quaternion rotation)
		{
			_position = position;
			_rotation = rotation;
		}
		public StaticAttachingAnchor(Transform transform)
		{
			_position = transform.position;
			_rotation = transform.rotation;
		}
		public Vector3 GetPosition()
		{
			return _position;
		}
		public Quaternion GetRotation()
		{
			return _rotation;
		}
		public bool IsKinematic()
		{
			return true;
		}
	}
}

/*
 * Serializable local position and rotation that resolve to world space against any transform:
 * GetPosition uses TransformPoint, so parent scale applies, and GetRotation puts the parent
 * rotation before the stored local one.
 */
using UnityEngine;

namespace Prinelix
{
  [System.Serializable]
  public struct Orientation
  {
    [SerializeField]
    private Vector3 _localPosition;
    public Vector3 LocalPosition
    {
      get
      {
        return _localPosition;
      }
    }
    [SerializeField, EulerAngles]
    private Quaternion _localRotation;
    public Quaternion LocalRotation
    {
      get
      {
        return _localRotation;
      }
    }

    public Vector3 GetPosition(Transform relativeTo)
    {
      return relativeTo.TransformPoint(_localPosition);
    }

    public Quaternion GetRotation(Transform relativeTo)
    {
      return relativeTo.rotation * _localRotation;
    }

    public Orientation(Vector3 localPosition, Quaternion localRotation)
    {
      _localPosition = localPosition;
      _localRotation = localRotation;
    }
  }
}

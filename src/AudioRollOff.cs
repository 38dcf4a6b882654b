/*
 * Stores a serialized distance roll-off preset and converts a listener's distance into a level
 * from 0 to 1.
 */
using System;
using UnityEngine;

[Serializable]
public struct AudioRollOff
{
	public float MinDistance { get { return _minDistance; } }
	[SerializeField] float _minDistance;

	public float MaxDistance { get { return _maxDistance; } }
	[SerializeField] float _maxDistance;

	[SerializeField] AudioRollOffCurveType _type;

	public float Evaluate(float distance)
	{
		if (_type == AudioRollOffCurveType.None || distance < _minDistance)
		{
			return 1f;
		}
		else if (distance > _maxDistance)
		{
			return 0f;
		}
		else
		{
			// Example: min 2, max 10, distance 6 gives (6 - 10) / (2 - 10) = 0.5 for Linear, and
			// 0.25 for Logarithmic, which squares it.
			switch (_type)
			{
				case AudioRollOffCurveType.Linear:
					return Mathf.Clamp01((Mathf.Max(distance, _minDistance) - _maxDistance) / (_minDistance - _maxDistance));
				case AudioRollOffCurveType.Logarithmic:
					return Mathf.Clamp01(Mathf.Pow(((Mathf.Max(distance, _minDistance) - _maxDistance) / (_minDistance - _maxDistance)), 2f));
			}
		}

		return 1f;
	}
}

using UnityEngine;
using UnityEngine.UI;

public class DifficultyHatPropellar : MonoBehaviour
{
	[SerializeField]
	private Transform _hatPropellar;

	private void Update()
	{
		// Spins 80 degrees per second around the local Y axis, independent of frame rate.
		int num = 80;
		float d = (float)num * Time.deltaTime;
		((Component)_hatPropellar).transform.Rotate(0f, d, 0f);
	}
}

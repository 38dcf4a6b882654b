/*
 * Spins the assigned transform about its local Y axis at 80 degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyHatPropellar : MonoBehaviour
{
	[SerializeField]
	private Transform _hatPropellar;

	private void Update()
	{
		int degreesPerSecond = 80;
		float angle = (float)degreesPerSecond * Time.deltaTime;
		_hatPropellar.transform.Rotate(0f, angle, 0f);
	}
}

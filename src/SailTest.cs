/*
 * Editor gizmo that estimates a sailing force for this transform under a fixed wind along negative
 * X, and keeps intermediate factors in public fields for inspection. It combines how far the bow
 * points along the wind, the sail-to-hull angle and the sail-to-wind angle into theta. Theta is
 * scaled into a 0 to 30 magnitude along the hull direction, which the rudder's local yaw bends.
 * Lines and spheres are drawn for the sail, wind, force and bow.
 */
using UnityEngine;

public class SailTest : MonoBehaviour
{
	public Transform Sail;
	public Transform Rudder;
	public float bowDir;
	public float headWind;
	public float keelDir;

	public float sailDir;
	public float sailDotWind;
	public float directionalFactor;

	[Header("Force")]

	public float Force;

	private void OnDrawGizmos()
	{
		var wind = Vector3.left;

		if (!Rudder)
			return;

		bowDir = Vector3.Dot(transform.forward, wind);
		headWind = Mathf.Clamp01(bowDir * 0.5f + 0.5f); // 1 = perfect, 0 = opposite

		keelDir = Mathf.Abs(bowDir);
		keelDir += (1f - Mathf.Abs(Vector3.Dot(Sail.forward, transform.forward)));
		keelDir = Mathf.Clamp01(keelDir);

		sailDir = 1f - Mathf.Abs(Vector3.Dot(Sail.forward, wind));
		sailDotWind = Mathf.Clamp01(-Vector3.Dot(Sail.forward, wind));

		directionalFactor = Mathf.Lerp(sailDotWind, 1, Mathf.Clamp01(bowDir));
		sailDir = sailDir * directionalFactor;

		var theta = keelDir * sailDir * headWind;
		// The rudder's local yaw angle, converted to radians, is passed to Cos and Sin.
		var straightForce = transform.forward * Mathf.Cos(Rudder.localEulerAngles.y * Mathf.Deg2Rad);
		var sideForce = transform.right * Mathf.Sin(Rudder.localEulerAngles.y * Mathf.Deg2Rad);

		// At a rudder yaw of 0 the direction is the bow. At a yaw of 90 degrees it is the negative
		// right vector.
		var direction = straightForce - sideForce;

		// The magnitude is 150 * theta clamped to 30, so a theta of 0.1 gives 15, and any theta of
		// 0.2 or more gives the full 30.
		var magnitude = 30 * theta;
		magnitude *= 5;
		magnitude = Mathf.Clamp(magnitude, 0, 30);

		var force = direction * magnitude;

		Force = force.magnitude;

		var outputForce = force;

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, transform.position + Sail.forward);
		Gizmos.DrawWireSphere(transform.position + Sail.forward, 0.2f);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + wind);
		Gizmos.DrawWireSphere(transform.position + wind, 0.2f);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, transform.position + outputForce);
		Gizmos.DrawWireSphere(transform.position + outputForce, 0.1f);

		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(transform.position, transform.position + transform.forward);
		Gizmos.DrawWireSphere(transform.position + transform.forward, 0.2f);

		Gizmos.color = Color.white;
	}
}

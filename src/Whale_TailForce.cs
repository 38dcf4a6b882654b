/*
 * Four seconds after it starts, pushes each collider within 15 units whose own object has a
 * Rigidbody. The explosion force is 150 from this transform's position, with an upward modifier of
 * 3.
 */
using System.Collections;
using UnityEngine;

public class Whale_TailForce : MonoBehaviour {

    public IEnumerator DiveForce() {
        yield return new WaitForSeconds(4f);

        var radius = 15f;
        var power = 150f;

        var explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders) {
            var rb = hit.GetComponent<Rigidbody>();

            if (rb) {
                rb.AddExplosionForce(power, explosionPos, radius, 3F);
            }
        }
    }
}

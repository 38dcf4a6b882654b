/*
 * Each frame, logs when a box collider within 3 units on the masked layers intersects this
 * object's box, both built as Prinelix.OOBB from transform and collider size.
 */
using System.Linq;
using UnityEngine;

public class BoundsTester : MonoBehaviour
{
    [SerializeField]
    private BoxCollider _collider;

    [SerializeField]
    private LayerMask _layermask;

    public void Update()
    {
        var bounds = new Prinelix.OOBB(transform, _collider.size);
        // Own collider is excluded so it never reports itself.
        foreach (var col in Physics.OverlapSphere(transform.position, 3, _layermask)
            .Where(c => c != _collider && c is BoxCollider)
            .Cast<BoxCollider>()) {
            
            var bounds2 = new Prinelix.OOBB(col.transform, col.size);
            if (bounds2.Intersects(bounds)) {
                Debug.Log("INTERSECTING!!");
            }
        }
    }
}

using Prinelix;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs in edit mode so the gizmos and overlap test also show in the Scene view without entering
/// Play mode.
/// </summary>
[ExecuteInEditMode]
public class BoundsTest : MonoBehaviour {

    Vector3[] _points = new Vector3[8];
    public Bounds bounds;

    [SerializeField]
    BoxCollider _collider;

    void OnDrawGizmos()
    {
        OOBB oobb = new OOBB(transform, _collider.size);
        var p = _points;

        // Half extents are used because the corners are local offsets from the centre. A size of
        // (2,4,6) gives corners at (±1,±2,±3).
        float _x = oobb.Size.x / 2f;
        float _y = oobb.Size.y / 2f;
        float _z = oobb.Size.z / 2f;

        p[0] = new Vector3(_x, _y, _z); // TRI TOP RIGHT UP
        p[1] = new Vector3(-_x, _y, _z); // TRI TOP LEFT UP
        p[2] = new Vector3(_x, -_y, _z); // TRI TOP RIGHT DOWN
        p[3] = new Vector3(-_x, -_y, _z); // TRI TOP LEFT DOWN

        p[4] = new Vector3(_x, _y, -_z); // TRI BOT RIGHT UP
        p[5] = new Vector3(-_x, _y, -_z); // TRI BOT LEFT UP
        p[6] = new Vector3(_x, -_y, -_z); // TRI BOT RIGHT DOWN
        p[7] = new Vector3(-_x, -_y, -_z); // TRI BOT LEFT DOWN

        Gizmos.color = Color.green;

        Vector3[] realPoints = new Vector3[8];

        for (int i = 0; i < p.Length; i++)
        {
            // The corners are built from the collider size but moved by the transform, so the
            // collider's own center offset is ignored.
            realPoints[i] = transform.TransformPoint(p[i]);
        }

        foreach (Vector3 vec in realPoints)
        {
            Gizmos.DrawSphere(vec, 0.2f);
        }

        Gizmos.color = Color.white;

        Test(oobb);
    }

    public void Test(OOBB oobb)
    {
        // Only box colliders whose bounds come within 3 units of this object are tested, and its
        // own collider is skipped.
        var c = Physics.OverlapSphere(transform.position, 3f).Where(p => p != _collider && p is BoxCollider).Cast<BoxCollider>();

        foreach(var b in c)
        {
            OOBB intersect = new OOBB(b.transform, b.size);

            if (intersect.Intersects(oobb))
            {
                Debug.Log("INTERSECTING!!");
            }
        }


    }
}

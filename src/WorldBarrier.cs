/*
 * BoundsCheck returns bit flags for the Rect edges a point lies exactly on. WorldBarrier checks
 * each barrier piece every 10 seconds and keeps it active only while a player is within MAX_DIST.
 */
using UnityEngine;
using Prinelix;

static class BoundsCheck {
    public static readonly int TOP = 1;
    public static readonly int BOTTOM = 2;
    public static readonly int LEFT = 4;
    public static readonly int RIGHT = 8;

    /// <summary>
    /// Exact float equality is used, so a corner sets two flags: (xMin, yMin) gives LEFT|TOP = 5.
    /// </summary>
    public static int Check(Vector2 point, Rect bounds) {
        int last = 0;

        if (point.x == bounds.xMin)
            last |= LEFT;
        if (point.x == bounds.xMax)
            last |= RIGHT;
        if (point.y == bounds.yMin)
            last |= TOP;
        if (point.y == bounds.yMax)
            last |= BOTTOM;

        return last;
    }
}

public class WorldBarrier : MonoBehaviour {

    private const float MAX_DIST = 500f;

    [SerializeField]
    private GameObject[] _barrierPieces;

    void Start() {
        // The method is looked up by its string name, so renaming it silently stops the polling.
        // The first call comes after 10 seconds.
        InvokeRepeating("PollBarrierPieces", 10, 10);
    }

    private void PollBarrierPieces() {
        if (LevelLoader.IsServerJoinInProgress) {
            return;
        }

        for (int i = 0; i < _barrierPieces.Length; i++) {
            IPlayer closestPlayer = PlayerUtilities.FindClosestPlayer(_barrierPieces[i].transform.position, MAX_DIST);
            // A piece with no player within 500 units is deactivated.
            _barrierPieces[i].gameObject.SetActive(closestPlayer != null);
        }
    }
}

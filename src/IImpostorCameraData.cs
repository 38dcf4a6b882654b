// The game's contract for the camera data that dynamic impostors are culled and rendered against (ImpostorCameraData, AlwaysCameraData).
using UnityEngine;

/// <summary>
/// The camera that impostors face, refreshed once a frame by Update, and the two visibility tests:
/// in view, and in the wider caching range.
/// </summary>
public interface IImpostorCameraData
{
    Camera Camera { get; }

    void Update();

    bool IsVisible(Bounds bounds);

    bool IsVisibleInCache(Bounds bounds);
}

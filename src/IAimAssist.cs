// The game's interface for the camera look that slows down over aim targets (aim assist while charging a shot).
using UnityEngine;

/// <summary>
/// Aim assist of a look controller: DoAimAssist switches to the assist sensitivity while a target on
/// the mask is ahead, ResetAimAssist restores the player's own sensitivity.
/// </summary>
public interface IAimAssist
{
    LayerMask AimAssistLayerMask { get; }

    void DoAimAssist();

    void ResetAimAssist();
}

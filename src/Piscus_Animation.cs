// The game's animator driver of a piscus creature (shark, boss): swim speed and turn, bite, attack and damage reactions.
using UnityEngine;

/// <summary>
/// Feeds the creature's Animator. Speed is the swim speed scaled to 0..1 between the creature's
/// minimum and maximum; Turn is the signed angle, -1..1, from the creature's forward to the point it
/// swims to. Attacking holds while an attack runs and ends with Animation_Attack_Complete.
/// </summary>
public class Piscus_Animation : MonoBehaviour
{
    private const float MAX_TURN_ANGLE = 90f;

    [SerializeField]
    private Animator _animatorController;

    public Animator AnimatorController => _animatorController;

    public void UpdateAnimation(Vector3 movementPosition, float speed, float minSpeed, float maxSpeed)
    {
        if (_animatorController == null)
            return;

        _animatorController.SetFloat("Speed", Mathf.InverseLerp(minSpeed, maxSpeed, speed));

        Vector3 toTarget = movementPosition - transform.position;
        toTarget.y = 0f;
        Vector3 forward = transform.forward;
        forward.y = 0f;
        float angle = toTarget.sqrMagnitude > 0f && forward.sqrMagnitude > 0f ? Vector3.SignedAngle(forward, toTarget, Vector3.up) : 0f;
        _animatorController.SetFloat("Turn", Mathf.Clamp(angle / MAX_TURN_ANGLE, -1f, 1f));
    }

    public void Animation_Bite()
    {
        if (_animatorController != null)
            _animatorController.SetTrigger("Bite");
    }

    public void Animation_Attacking()
    {
        if (_animatorController != null)
            _animatorController.SetBool("Attacking", true);
    }

    public void Animation_Attack_Complete()
    {
        if (_animatorController != null)
            _animatorController.SetBool("Attacking", false);
    }

    /// <summary>
    /// The flinch of a hit; DamageSide tells the animator the side the hit came from (-1 left, 1 right).
    /// </summary>
    public void Animation_Damage(Vector3 fromPosition)
    {
        if (_animatorController == null)
            return;

        Vector3 local = transform.InverseTransformPoint(fromPosition);
        _animatorController.SetFloat("DamageSide", local.x < 0f ? -1f : 1f);
        _animatorController.SetTrigger("Damage");
    }
}

/*
 * A handheld compass whose pointer eases toward a fixed world direction every frame. Its lid
 * swings open when the compass is picked up. Each use toggles a mode that keeps the owner in
 * first-person view. After each turn the pointer keeps only its local yaw, so it spins only about
 * its vertical axis.
 */
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using Prinelix;

public class InteractiveObject_COMPASS : InteractiveObject
{
    private float turnSpeed = 3f;
    /// <summary>
    /// This is a fixed world-space direction for the pointer to aim at. It is normalized before
    /// use, so only its direction matters.
    /// </summary>
    private Vector3 trueNorth = new Vector3(-60.0f, 0.0f, -20.0f);

    private bool isUsing = false;
    
    [SerializeField]
    private Transform _lid = null;
    [SerializeField]
    private Transform compassPointer;
    
    #region MARK COMPASS
    
    [SerializeField]
    private Transform _waypoint;
    
    private Vector3 _waypointPosition;
    
    #endregion
    
    public override void Hold(bool holding)
    {
        isUsing = false;

        if (holding && _lid)
        {
            // Any running lid tween on this object is cancelled before the lid snaps shut and
            // tweens from 0 to -99 degrees over half a second.
            LeanTween.cancel(gameObject);

            _lid.localRotation = Quaternion.identity;
            LeanTween.value(gameObject, AnimateLid, 0f, -99f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
        }

        base.Hold(holding);
    }

    public override void Use()
    {
        isUsing = !isUsing;
        
        base.Use();
    }

    private void Update()
    {
        RotateCompass();

        if (Owner != null && isUsing)
        {
            Owner.PlayerCamera.ForceFirstPersonView();
        }
    }

    private void RotateCompass()
    {
        compassPointer.rotation = Quaternion.Lerp(compassPointer.rotation, Quaternion.LookRotation(this.trueNorth.normalized),
                                                  Time.deltaTime * this.turnSpeed);
        // Only the local Y angle is kept and the tilt from the lerp is discarded, so the needle
        // stays level.
        compassPointer.localRotation = Quaternion.Euler(new Vector3(0.0f, compassPointer.localEulerAngles.y, 0.0f));
    }

    private void AnimateLid(float rotation)
    {
        _lid.localRotation = Quaternion.Euler(rotation * new Vector3(1f, 0f, 0f));
    }

    #region MARK COMPASS

    private void SetWaypoint()
    {
        _waypointPosition = Owner.Movement.transform.position;
    }

    private void DisplayWaypoint(bool display)
    {
        if (_waypoint == null)
        {
            return;
        }
        
        if (display)
        {
            _waypoint.gameObject.SetActive(true);
            _waypoint.position = _waypointPosition;
        }
        else
        {
            _waypoint.gameObject.SetActive(false);
        }
    }
    
    #endregion
}

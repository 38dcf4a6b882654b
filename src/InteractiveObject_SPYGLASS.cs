/*
 * A spyglass driven by the primary button while held. A press starts a sequence if the player aims
 * at nothing and is not on a ladder. The sequence plays the raise animation and, if the button is
 * held past 0.7 seconds, enables the spyglass view and maps the alternate axis to zoom. Releasing
 * the button, lowering the item or storing it ends the sequence. _sequenceRunning is the shared
 * flag that lets the coroutines and CleanUp tell whether the view is still active. While the
 * button is down, the camera is forced to first person.
 */
using System.Collections;
using UnityEngine;
using Prinelix;

public class InteractiveObject_SPYGLASS : InteractiveObject
{
    private const float HIDE_DELAY = 0.8f;
    /// <summary>
    /// Zoom changes smaller than this are skipped; for example, a previous 0.40 and an axis of 0.43
    /// differ by 0.03, so nothing updates.
    /// </summary>
    private const float MIN_AXIS_DIFFERENCE = 0.05f;

    private bool _holding = false;
    private bool _sequenceRunning = false;
    
    private void Update()
    {
        if (!_holding) { return; }
        
        if (Owner.Input.GetButton(Buttons.PRIMARY))
        {
            if (Owner.Input.GetButtonDown(Buttons.PRIMARY) && Owner.GameInput.Raycaster.CurrentObject == null && !Owner.Movement.ClimbingLadder)
            {
                StartCoroutine(SpyglassSequence());
            }
            
            Owner.PlayerCamera.ForceFirstPersonView();
        }
    }

    public override bool ValidatePrimary(IBase obj)
    {
        // The generic primary action is always refused, because Update handles the primary button
        // itself.
        return false;
    }

    public override bool Store()
    {
        _holding = false;
        
        if (_sequenceRunning)
        {
            CleanUp();
        }
        
        return base.Store();
    }
    
    public override void Hold(bool holding)
    {
        base.Hold(holding);

        _holding = holding;

        // Lowering the item mid-sequence tears down the zoom view and the rendering changes at
        // once.
        if (!_holding && _sequenceRunning)
        {
            CleanUp();
        }
    }

    private IEnumerator HideWhileUsing()
    {
        if (Owner == null)
        {
            yield break;
        }

        Owner.Character.PlayIdleAnimation(AnimationType.SPYGLASS_IDLE);

        bool _isThird = Owner.PlayerCamera.CameraMode == PlayerCameraMode.Third;
        // A third-person camera triples the delay, from 0.8 to 2.4 seconds, before the character
        // is hidden.
        yield return new WaitForSeconds(HIDE_DELAY * (_isThird ? 3 : 1));

        // Rechecked after the wait, because the sequence may have ended in the meantime.
        if (_sequenceRunning)
        {
            Owner.Character.SpyGlassRendering(true);
            ToggleShadowsOnly(true);
        }
    }

    private void ToggleShadowsOnly(bool value)
    {
        if (renderers != null)
        {
            for (int i = 0, len = renderers.Length; i < len; i++)
            {
                if (renderers[i] != null)
                {
                    renderers[i].shadowCastingMode = value ?
                        UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly :
                        UnityEngine.Rendering.ShadowCastingMode.On;
                }
            }
        }
    }
    
    private IEnumerator SpyglassSequence()
    {
        _sequenceRunning = true;

        // The completion callback starts hiding only if the sequence is still running when the
        // animation finishes.
        Owner.Character.Animater.Play(Primary,
                                      () => { if (_sequenceRunning) { StartCoroutine(HideWhileUsing()); } },
                                      speed: 1,
                                      layer: 0,
                                      fade: true,
                                      blendMode: AnimationBlendMode.Crossfade);

        float _waitingTime = 0.7f;
        float _timer = 0f;
        
        while (_holding && Owner != null && Owner.Input.GetButton(Buttons.PRIMARY) && _timer <= _waitingTime)
        {
            _timer += Time.deltaTime;  
            
            yield return null;
        }

        // A release before 0.7 seconds counts as a short press: the raise is undone and zoom is
        // never entered.
        if (_timer < _waitingTime)
        {
            _sequenceRunning = false;
            
            if (Owner != null)
            {
                Owner.Character.Animater.Play(AnimationType.SPYGLASS_OUT,
                                              speed: 1,
                                              layer: 0,
                                              fade: true,
                                              blendMode: AnimationBlendMode.Crossfade);
                Owner.Character.PlayIdleAnimation(Idle);
                Owner.Character.SpyGlassRendering(false);
            }
            
            ToggleShadowsOnly(false);

            yield break;
        }

        // A second grace period of 0.5 seconds passes before the axis is read, with zoom starting
        // at 0.
        _waitingTime = 0.5f;
        _timer = 0f;
        
        if (Owner != null)
        {
            Owner.SpyGlass.Setup(true);
            Owner.SpyGlass.SetZoomPercent(0f);
        }

        float lastPercent = 0f;
        float _axis = 0f;
        
        while (_holding && Owner != null && Owner.Input.GetButton(Buttons.PRIMARY))
        {
            if (_timer <= _waitingTime)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                _axis = Owner.Input.GetAxis(Buttons.PRIMARY_ALT);

                if (Mathf.Abs(lastPercent - _axis) > MIN_AXIS_DIFFERENCE)
                {
                    Owner.SpyGlass.SetZoomPercent(_axis);
                    
                    lastPercent = _axis;
                }
            }
                
            yield return null;
        }

        if (Owner != null)
        {
            Owner.Character.Animater.Play(AnimationType.SPYGLASS_OUT,
                                          speed: 1,
                                          layer: 0,
                                          fade: true,
                                          blendMode: AnimationBlendMode.Crossfade);
            Owner.Character.PlayIdleAnimation(Idle);
        }
        
        // CleanUp runs here only if Hold or Store has not already done it.
        if (_sequenceRunning)
        {
            CleanUp();
        }
    }

    private void CleanUp()
    {
        _sequenceRunning = false;

        if (Owner != null)
        {
            Owner.SpyGlass.Setup(false);
            Owner.SpyGlass.SetZoomPercent(0f);

            Owner.Character.SpyGlassRendering(false);
            ToggleShadowsOnly(false);
        }
    }
}

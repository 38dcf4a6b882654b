/*
 * A handheld torch whose light toggles on each use and is switched off whenever the item is
 * lowered; its Use does not call the base Use.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix;

public class Interactive_TORCH : InteractiveObject
{
    private bool _on;
    
    [SerializeField]
    private Light _light = null;

    public override void Use()
    {
        _on = !_on;
        _light.enabled = _on;
    }
    
    public override void Hold(bool holding)
    {
        base.Hold(holding);
        
        if (!holding)
        {
            _on = false;
            _light.enabled = _on;
        }
    }
}

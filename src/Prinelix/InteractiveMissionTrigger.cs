/*
 * Mission trigger that fires when the player interacts with a component on the same prefab. Every
 * enable or disable copies the trigger's Enabled state into the object's CanInteract.
 */
using UnityEngine;

namespace Prinelix
{
    public class InteractiveMissionTrigger : MissionTrigger
    {
	    [PREFAB_PROCESSOR_GetComponent]
	    [SerializeField]
	    private Interactive_MISSION_TRIGGER _interactiveObject;

	    private void Start()
	    {
		    _interactiveObject.Interacted += OnTriggered;
	    }

	    protected override void OnDestroy()
	    {
		    _interactiveObject.Interacted -= OnTriggered;
		    base.OnDestroy();
	    }
		
	    public override void Enable()
	    {
		    base.Enable();
		    // Enabled is read after the base call, so it reflects the state the base class just
		    // set.
		    _interactiveObject.CanInteract = Enabled;
	    }

	    public override void Disable()
	    {
		    base.Disable();
		    _interactiveObject.CanInteract = Enabled;
	    }
    }
}

/*
 * Mission goal backed by an interactive object on the same prefab. That object's display name is
 * the goal's name and its health units are the completion figure. A damage event forwards the
 * event's value as the new completion.
 */
using UnityEngine;

namespace Prinelix
{
    public class InteractiveMissionGoal : MissionGoalBase
    {
        [PREFAB_PROCESSOR_GetComponent]
	    [SerializeField]
        private InteractiveObject_GOAL _interactiveObject;

	    public override string Name => _interactiveObject.DisplayName;
        public override Vector3 Location => transform.position;

        public override float GetCompletionPercent()
        {
            return _interactiveObject.GetHealthUnits();
        }

        public override void Reset()
        {
            _interactiveObject.Reset();
        }

        /// <summary>
        /// Passes the event value straight through, so it uses the same units as
        /// GetCompletionPercent.
        /// </summary>
        public void Goal_Damaged(IBase sender, IBaseActionEventData data)
        {
            OnUpdateCompletion(data.Value);
        }
    }
}

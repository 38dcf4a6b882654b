/*
 * Binds one objective to a checklist row: the row shows the description and plays its completion
 * once, then drops the objective and its Completed subscription.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class ChecklistElementController : MonoBehaviour
	{
		public ChecklistElementViewBase View
		{
			get { return _view; }
		}

		[SerializeField] private ChecklistElementViewBase _view = null;

		private ObjectiveBase _objective = null;

		public void Initialize(ObjectiveBase objective)
		{
			_objective = objective;
			_objective.Completed += Objective_Completed;
			_view.SetDescription(_objective.Description);

			if (_objective.IsCompleted)
			{
				// An objective that is already complete at bind time is marked at once, which also
				// unsubscribes.
				Objective_Completed(_objective);
			}
		}

		private void OnDestroy()
		{
			if (_objective != null)
			{
				_objective.Completed -= Objective_Completed;
				_objective = null;
			}
		}

		private void Objective_Completed(ObjectiveBase objective)
		{
			_view.SetComplete();

			_objective.Completed -= Objective_Completed;
			_objective = null;
		}
	}
}

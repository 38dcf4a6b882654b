/*
 * Abstract checklist row view: a description setter, a completion trigger, and IsBusy, which
 * ChecklistView polls before it closes.
 */
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
	public abstract class ChecklistElementViewBase : MonoBehaviour
	{
		public abstract bool IsBusy { get; }
		public abstract void SetDescription(string description);
		public abstract void SetComplete();
	}
}

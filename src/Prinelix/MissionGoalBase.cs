/*
 * Base for mission goals, exposing completion-update and completed events that subclasses raise
 * through OnUpdateCompletion and OnCompleted.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	public abstract class MissionGoalBase : MonoBehaviour, IMissionGoal
	{
		public event Action UpdateCompletion;

		public event Action Completed;

		public abstract string Name { get; }

		public abstract Vector3 Location { get; }

		/// <summary>
		/// The value argument is not passed on; subscribers read progress through
		/// GetCompletionPercent.
		/// </summary>
		public virtual void OnUpdateCompletion(float value)
		{
			this.UpdateCompletion?.Invoke();
		}

		public virtual void OnCompleted()
		{
			this.Completed?.Invoke();
		}

		public abstract float GetCompletionPercent();

		public abstract void Reset();

		protected virtual void OnDestroy()
		{
			this.UpdateCompletion = null;
			this.Completed = null;
		}
	}
}

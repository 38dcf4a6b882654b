/*
 * Raises Triggered when OnTriggered is called while enabled; Enable and Disable gate it, and
 * OnDestroy drops every subscriber.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	public class MissionTrigger : MonoBehaviour
	{
		public event Action Triggered;

		protected bool Enabled { get; set; } = true;

		public virtual void OnTriggered()
		{
			if (Enabled)
			{
				this.Triggered?.Invoke();
			}
		}

		protected virtual void OnDestroy()
		{
			this.Triggered = null;
		}

		public virtual void Enable()
		{
			Enabled = true;
		}

		public virtual void Disable()
		{
			Enabled = false;
		}
	}
}

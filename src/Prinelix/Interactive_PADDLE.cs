/*
 * Lets a paddle be attached to an anchor, which turns its physics and dragging off until it is
 * detached or stored. A non-kinematic anchor is followed every frame by a coroutine, and the
 * paddle destroys itself if that anchor disappears. Detaching raises DetachedEvent once and then
 * drops every subscriber, and the follow coroutine is killed on detach and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.UI.Crafting;
using Prinelix.Utilities;
using MEC;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
namespace Prinelix
{
	public class Interactive_PADDLE : InteractiveObject, IAttachable, IPickupable, IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, IBase, IHasCraftingType, ISaveablePrefab, ISaveableReference, ISaveable, ICraftingMaterial, IPhysical
	{
		[Header("ATTACHING")]
		[SerializeField]
		private StaticAttachingAnchor _attachingAnchor;
		private IAttachingAnchor _attachedAnchor;
		private CoroutineHandle _followSequence;
		[SerializeField]
		private UnityEvent _onHeld;
		public bool CanAttach { get; set; } = true;
		public IAttachingAnchor AttachingAnchor => _attachingAnchor;
		public bool IsAttached { get; protected set; }
		GameObject IBase.gameObject => base.gameObject;
		public event AttachableEventHandler<IAttachable> DetachedEvent;
		protected virtual void OnDetached(IAttachable sender)
		{
			this.DetachedEvent?.Invoke(sender);
			// Subscribers are cleared after one raise, so each attachment's listeners are notified
			// at most once.
			this.DetachedEvent = null;
		}
		public override void Hold(bool holding)
		{
			base.Hold(holding);
			if (holding)
			{
				_onHeld.Invoke();
			}
		}
		public override bool Store()
		{
			// Detaching first lets listeners drop the paddle before it goes into storage.
			Detach();
			return base.Store();
		}
		public virtual void Attach(IAttachingAnchor anchor)
		{
			// A second Attach while attached is ignored; Detach must come first.
			if (!IsAttached)
			{
				DisablePhysics();
				CanDrag = false;
				IsAttached = true;
				_attachedAnchor = anchor;
				// Kinematic anchors, such as StaticAttachingAnchor, start no follow coroutine; a
				// null anchor starts none either.
				if (_attachedAnchor != null && !_attachedAnchor.IsKinematic())
				{
					_followSequence = Timing.RunCoroutine(Follow_Sequence());
				}
			}
		}
		public virtual void Detach()
		{
			if (IsAttached)
			{
				OnDetached(this);
				CanDrag = true;
				IsAttached = false;
				Timing.KillCoroutines(_followSequence);
				_attachedAnchor = null;
			}
		}
		private IEnumerator<float> Follow_Sequence()
		{
			while (IsAttached && !PrinelixTeam.IsNullOrDestroyed(_attachedAnchor))
			{
				// The offset is rotated by the current rotation, which is the one from the
				// previous frame, because rotation is updated on the next line.
				transform.position = _attachedAnchor.GetPosition() + transform.rotation * _attachingAnchor.GetPosition();
				transform.rotation = _attachedAnchor.GetRotation() * _attachingAnchor.GetRotation();
				yield return 0f;
			}
			// The loop ends either on detach or because the anchor is gone; only a vanished anchor
			// destroys the paddle.
			if (PrinelixTeam.IsNullOrDestroyed(_attachedAnchor))
			{
				PrinelixTeam.Destroy(gameObject);
			}
		}
		public override void OnDestroy()
		{
			Timing.KillCoroutines(_followSequence);
			this.DetachedEvent = null;
			base.OnDestroy();
		}
	}
}

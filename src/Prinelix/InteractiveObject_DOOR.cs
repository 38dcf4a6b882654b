/*
 * Drives a set of doors that open on any interaction, and keeps both the open state and the
 * first-open flag across saves. Interact and InteractWithObject both call the Open extension and
 * then raise Opened. Load reopens the doors only when the saved state says they were open.
 */
using System;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Prinelix.Events;
using Prinelix.Logging;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Prinelix
{
	public class InteractiveObject_DOOR : InteractiveObject, IDoor
	{

		#region Variables

		[SerializeField]
		private Door[] _doors;

		private bool _firstOpen = true;
		[HideInInspector]
		public BaseActionUnityEvent Opened;

		#endregion //Variables

		#region Public Functions

		/// <summary>
		/// Returns a localisation key rather than display text, and the key flips with IsOpened.
		/// </summary>
		public override string GetInteractionDescription(int playerId, IBase obj)
		{
			if (!IsOpened)
				return "ITEM_INTERACTION_DESCRIPTION_OPEN";
			else
				return "ITEM_INTERACTION_DESCRIPTION_CLOSE";
		}

		public Door[] Doors
		{
			get
			{
				return _doors;
			}
		}

		public bool FirstOpen
		{
			get
			{
				return _firstOpen;
			}
			set
			{
				_firstOpen = value;
			}
		}

		#endregion //Public Functions

		#region IDoor

		public bool IsOpened
		{
			get;
			set;
		}

		public bool IsOpening
		{
			get;
			set;
		}

		#endregion //IDoor

		#region InteractiveObject

		/// <summary>
		/// Always reports success, and Opened fires after Open on every interaction.
		/// </summary>
		public override bool Interact(IPlayer player)
		{
			this.Open();
			Opened?.Invoke(this, BaseActionEventData.Empty);
			return true;
		}

		/// <summary>
		/// The object in hand is ignored, so using an item on the door acts the same as a bare
		/// interaction.
		/// </summary>
		public override bool InteractWithObject(IPlayer player, IBase obj)
		{
			return Interact(player);
		}

		public override JObject Save()
		{
			JObject data = base.Save();
			data.AddField("firstOpen", JSerializer.Serialize(FirstOpen));
			data.AddField("opened", JSerializer.Serialize(IsOpened));
			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			bool firstOpen = data.GetField("firstOpen").GetValue<bool>();
			_firstOpen = firstOpen;

			// A saved closed state does nothing here, so the doors keep whatever state they start
			// with.
			bool isOpened = data.GetField("opened").GetValue<bool>();
			if (isOpened)
			{
				this.Open();
			}
		}
		#endregion //InteractiveObject
	}
}

/*
 * Button adapter with a colour, programmatic click and select, and subscriber clearing. The Click
 * event passes one object argument.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public interface IButtonViewAdapter : ISelectableViewAdapter
	{
		Color Color { get; }

		void PerformClick();

		void Select();

		void ClearEventSubscribers();

		event Action<System.Object> Click;
	}
}

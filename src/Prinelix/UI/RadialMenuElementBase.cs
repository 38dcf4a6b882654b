/*
 * Base for a radial menu element that holds a list of models and a selected index. Left and right
 * navigation cycle through the list with wraparound, and Enter and Exit select or deselect the
 * view's selectable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.UI
{
	public abstract class RadialMenuElementBase<TModel, TView> : MonoBehaviour, IRadialMenuElement<TModel> where TModel : class, IRadialMenuModel where TView : IRadialMenuElementViewAdapter
	{
		[SerializeField]
		private TView _view;
		private TModel _selectedValue;
		private IList<TModel> _data;
		/// <summary>
		/// Index into _data that always matches _selectedValue after a change.
		/// </summary>
		private int _selectedIndex;
		protected TView View { get { return _view; } }

		public TModel SelectedValue => _selectedValue;

		protected IList<TModel> Data { get { return _data; } }

		protected int SelectedIndex { get { return _selectedIndex; } }

		Transform IRadialMenuElement<TModel>.transform { get { return base.transform; } }

		/// <summary>
		/// Resets the selection to the first item. A null or empty list leaves SelectedValue null.
		/// </summary>
		public virtual void Initialize(IList<TModel> data)
		{
			_data = data;

			_selectedIndex = 0;
			_selectedValue = _data?.Count > 0 ? _data.First() : default(TModel);
		}

		public void Enter()
		{
			_view.Selectable.Select();
		}

		public void Exit()
		{
			_view.Selectable.Deselect();
		}

		/// <summary>
		/// Steps back with wraparound, so with 3 items index 0 goes to 2. It returns false when the
		/// index does not change, such as with a single item.
		/// </summary>
		public virtual bool NavigateLeft()
		{
			int newIndex = SelectedIndex - 1;
			if (newIndex < 0)
			{
				// Navigation assumes Initialize was given a non-empty list.
				newIndex = (_data.Count - 1);
			}

			if (_selectedIndex != newIndex)
			{
				_selectedIndex = newIndex;
				_selectedValue = _data[_selectedIndex];

				return true;
			}

			return false;
		}

		/// <summary>
		/// Steps forward with wraparound, so with 3 items index 2 goes to 0. It returns false when
		/// the index does not change.
		/// </summary>
		public virtual bool NavigateRight()
		{
			int newIndex = _selectedIndex + 1;
			if (newIndex > _data.Count - 1)
			{
				newIndex = 0;
			}

			if (_selectedIndex != newIndex)
			{
				_selectedIndex = newIndex;
				_selectedValue = _data[_selectedIndex];

				return true;
			}

			return false;
		}
	}
}

/*
 * One entry in a map list. It holds the Map it shows, exposes label, preview and button adapters,
 * and carries Popular and Featured flags stored in serialized fields. Edit and delete clicks
 * become EditClick and DeleteClick with this element as sender and null event data. Unity drag
 * callbacks are re-raised as BeginDrag, Drag and EndDrag with the pointer data. Button handlers
 * are attached in Awake, and OnDestroy drops all subscribers.
 */
using Prinelix.Terrain;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.MapEditor
{
	public class UMapListElement : ViewAdapterBase, IMapListElement, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public Map Map { get; set; }

		[SerializeField]
		private TMPLabelViewAdapter _nameLabel;

		[SerializeField]
		private TMPLabelViewAdapter _descriptionLabel;

		[SerializeField]
		private TMPLabelViewAdapter _authorLabel;

		[SerializeField]
		private TMPLabelViewAdapter _versionLabel;

		[SerializeField]
		private UTextureViewAdapter _previewImage;

		[SerializeField]
		private TMPLabelButtonViewAdapter _editButton;

		[SerializeField]
		private TMPLabelButtonViewAdapter _deleteButton;

		/// <summary>
		/// Serialized so the flags can be preset in the inspector; the Popular and Featured
		/// properties read and write these same fields.
		/// </summary>
		[SerializeField]
		private bool _popular;

		[SerializeField]
		private bool _featured;

		public ILabelViewAdapter NameLabel => _nameLabel;

		public ILabelViewAdapter DescriptionLabel => _descriptionLabel;

		public ILabelViewAdapter AuthorLabel => _authorLabel;

		public ILabelViewAdapter VersionLabel => _versionLabel;

		public ITextureViewAdapter PreviewImage => _previewImage;

		public ILabelButtonViewAdapter EditButton => _editButton;

		public ILabelButtonViewAdapter DeleteButton => _deleteButton;

		public bool Popular
		{
			get { return _popular; }
			set { _popular = value; }
		}

		public bool Featured
		{
			get { return _featured; }
			set { _featured = value; }
		}

		// Edit Click
		public event MapListElementHandler EditClick;
		protected virtual void OnEditClick(UMapListElement sender, PointerEventData eventData)
		{
			EditClick?.Invoke(sender, eventData);
		}

		// Delete Click
		public event MapListElementHandler DeleteClick;
		protected virtual void OnDeleteClick(UMapListElement sender, PointerEventData eventData)
		{
			DeleteClick?.Invoke(sender, eventData);
		}

		// BeginDrag
		public event MapListElementHandler BeginDrag;
		/// <summary>
		/// Raises with this rather than the sender argument, as OnDrag and OnEndDrag also do;
		/// OnEditClick and OnDeleteClick pass sender through instead.
		/// </summary>
		protected virtual void OnBeginDrag(UMapListElement sender, PointerEventData eventData)
		{
			BeginDrag?.Invoke(this, eventData);
		}

		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
		{
			OnBeginDrag(this, eventData);
		}

		// Drag
		public event MapListElementHandler Drag;
		protected virtual void OnDrag(UMapListElement sender, PointerEventData eventData)
		{
			Drag?.Invoke(this, eventData);
		}

		void IDragHandler.OnDrag(PointerEventData eventData)
		{
			OnDrag(this, eventData);
		}

		// EndDrag
		public event MapListElementHandler EndDrag;
		protected virtual void OnEndDrag(UMapListElement sender, PointerEventData eventData)
		{
			EndDrag?.Invoke(this, eventData);
		}

		void IEndDragHandler.OnEndDrag(PointerEventData eventData)
		{
			OnEndDrag(this, eventData);
		}


		private void Awake()
		{
			_editButton.Click += EditButton_Click;
			_deleteButton.Click += DeleteButton_Click;
		}

		private void EditButton_Click(object sender)
		{
			// Button clicks carry no pointer data, so EditClick and DeleteClick handlers must
			// accept null event data.
			OnEditClick(this, null);
		}

		private void DeleteButton_Click(object sender)
		{
			OnDeleteClick(this, null);
		}

		/// <summary>
		/// Clearing every event releases subscribers held by the delegates once the element is
		/// destroyed.
		/// </summary>
		protected void OnDestroy()
		{
			EditClick = null;
			DeleteClick = null;
			BeginDrag = null;
			Drag = null;
			EndDrag = null;
		}
	}
}

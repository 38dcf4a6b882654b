/*
 * Tooltip view for a world map entry, with labels for name, author, description, version and
 * status, a canvas group, and setters for position, source and state.
 */
using Prinelix.Terrain;
using UnityEngine;

namespace Prinelix.UI
{
	public interface ICartographerWorldMapTooltipViewAdapter : IViewAdapter
	{
		/// <summary>
		/// The lowercase name lets a Unity Component satisfy this member with its inherited
		/// property.
		/// </summary>
		GameObject gameObject { get; }
		GameObject TooltipGameObject { get; }
		ICanvasGroupViewAdapter CanvasGroup { get; }
		ILabelViewAdapter NameLabel { get; }
		ILabelViewAdapter AuthorLabel { get; }
		ILabelViewAdapter DescriptionLabel { get; }
		ILabelViewAdapter VersionNumberLabel { get; }
		ILabelViewAdapter StatusLabel { get; }

		void SetPosition(Vector2 screenPosition);
		void SetSource(MapEditorData.EMapSource source);
		void SetState(MapEditorData.EMapState state);
	}
}

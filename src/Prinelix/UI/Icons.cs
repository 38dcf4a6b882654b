/*
 * Builds two static lookup tables, small and medium, from the sprites under Resources/Icons/Small
 * and Icons/Medium, loaded once when the class is first used. Each sprite name is split on '-'.
 * The first part is parsed as an InteractiveType and the second, if present, as an AttributeType,
 * both case-insensitive, and together they form the CraftingType key. The getters return the
 * sprite for a pair, or null when none was loaded.
 */
using System;
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.UI
{
	public static class Icons
	{
		private static Dictionary<CraftingType, Sprite> _smallIcons = new Dictionary<CraftingType, Sprite>();
		private static Dictionary<CraftingType, Sprite> _mediumIcons = new Dictionary<CraftingType, Sprite>();

		static Icons()
		{
			Load();
		}

		private static void Load()
		{
			LoadIcons(Resources.LoadAll<Sprite>("Icons/Small"), _smallIcons);
			LoadIcons(Resources.LoadAll<Sprite>("Icons/Medium"), _mediumIcons);
		}
        
        /// <summary>
        /// A sprite whose first part does not parse is logged and skipped, while a bad second part
        /// is logged and keeps AttributeType.None. Parts after the second are ignored, and on a
        /// duplicate key the first sprite loaded wins.
        /// </summary>
        private static void LoadIcons(IEnumerable<Sprite> sprites, IDictionary<CraftingType, Sprite> collection)
		{
			collection.Clear();
            foreach (var sprite in sprites)
            {
				string[] split = sprite.name.Split('-');
				AttributeType attributeType = AttributeType.None;
				InteractiveType interactiveType = InteractiveType.INVALID;

				try
				{
					// Obtain the attribute type, if any.
					string attribute = split.Length > 1 ? split[1] : String.Empty;
					if (split.Length > 1)
					{
						attributeType = (AttributeType)AttributeType.Parse(typeof(AttributeType), attribute, true);
					}
				}
				catch (Exception)
				{
					if (split.Length > 1)
					{
						Debug.LogError("Icons::LoadIcons:: Could not parse AttributeType for sprite asset with name [" + sprite.name + "]");
					}
					else
					{
						throw;
					}
				}
				try
				{
					// Obtain the interactive type
					string interactive = split[0];
					interactiveType = (InteractiveType)InteractiveType.Parse(typeof(InteractiveType), interactive, true);
				}
				catch (Exception)
				{
					Debug.LogError("Icons::LoadIcons:: Could not parse InteractiveType for sprite asset with name [" + sprite.name + "]");
					continue;
				}

				var key = new CraftingType(attributeType, interactiveType);

				if (!collection.ContainsKey(key))
				{
					collection.Add(key, sprite);
				}
			}
		}

		public static Sprite GetSmallIcon(AttributeType attributeType, InteractiveType interactiveType)
		{
			_smallIcons.TryGetValue(new CraftingType(attributeType, interactiveType), out Sprite result);
			return result;
		}

		public static Sprite GetMediumIcon(AttributeType attributeType, InteractiveType interactiveType)
		{
			_mediumIcons.TryGetValue(new CraftingType(attributeType, interactiveType), out Sprite result);
			return result;
		}
	}
}

/*
 * Keeps a reference-counted table of sprites under Resources/Sprites, keyed case-insensitively by
 * names read from a comma-separated list asset. The static constructor registers each listed name
 * with an empty entry. GetSprite loads a sprite on first request and counts every handout, and
 * ReturnSprite counts down and unloads the asset at zero. Names missing from the list always yield
 * null. A private object held in a static field calls Unload from its finalizer, which unloads
 * loaded sprites and empties the table.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix {
	// Caches sprite objects.  Loads them on load, GetSprite On Request/ReturnSprite.  Unload when all sprites are returned
	public static class SpriteDictionary {

		#region Finalizer

		private sealed class SpriteDictionaryFinalizer {
			~SpriteDictionaryFinalizer() {
				Unload();
			}
		}

		private static readonly SpriteDictionaryFinalizer _finalizer = new SpriteDictionaryFinalizer();

		#endregion

		#region Fields

		public const string SPRITE_ASSETS_LIST_FILE_NAME = "Sprites/SpriteAssetList";
		public const string SPRITE_ASSETS_PATH = "Sprites/";

		#endregion

		#region Internal_Classes

		private class SpriteRef {
			public Sprite Sprite = null;
			public int Refs = 0;
		}

		#endregion

		#region Init and Structure

		/// <summary>
		/// Static Constructor
		/// </summary>
		static SpriteDictionary() {
			_sprites = new Dictionary<string, SpriteRef>(StringComparer.CurrentCultureIgnoreCase);
			Load();
		}

		private static Dictionary<string, SpriteRef> _sprites;
		private static bool _initialzed;

		private static void Load() {
			if(_initialzed) return;

			var spriteList = Resources.Load<TextAsset>(SPRITE_ASSETS_LIST_FILE_NAME);
			// Names are split on commas with no trimming, so any surrounding whitespace becomes
			// part of the key.
			var files = spriteList.text.Split(',');
			foreach(var file in files) {
				// A name listed twice is registered only once.
				if(!_sprites.ContainsKey(file))
					_sprites.Add(file, new SpriteRef());
			}

			Resources.UnloadAsset(spriteList);

			_initialzed = true;
		}

		private static void Unload() {
			foreach(var item in _sprites) {
				var storedRef = item.Value;
				var storedSprite = storedRef?.Sprite;
				if(!storedSprite.IsNullOrDestroyed()) {
					Resources.UnloadAsset(storedSprite);
				}
			}

			_sprites.Clear();
			_initialzed = false;
			Debug.Log("SpriteDictionary::Unload:: Success.");
		}

		#endregion
		#region Item_Accessors
	
		/// <summary>
		/// The count rises only when a sprite is actually returned. A failed Resources.Load returns
		/// null and leaves the count unchanged.
		/// </summary>
		public static Sprite GetSprite(string spriteName) {
			_sprites.TryGetValue(spriteName, out var storedRef);
			if(storedRef != null) {
				if(storedRef.Sprite.IsNullOrDestroyed()) {
					var newSprite = Resources.Load<Sprite>(SPRITE_ASSETS_PATH + spriteName);
					if(newSprite != null) {
						storedRef.Sprite = newSprite;
						storedRef.Refs++;
						return storedRef.Sprite;
					}
				} else {
					storedRef.Refs++;
					return storedRef.Sprite;
				}
			}

			return null;
		}

		public static void ReturnSprite(Sprite sprite) {
			if(sprite == null) return;
			// The lookup uses sprite.name, so a returned sprite must carry its listed name,
			// ignoring case.
			_sprites.TryGetValue(sprite.name, out var storedRef);
			if(storedRef != null) {
				storedRef.Refs--;
				// The asset is unloaded only when the count reaches exactly zero. The entry stays,
				// so a later GetSprite loads the sprite again.
				if(storedRef.Refs == 0 && storedRef.Sprite != null) {
					Resources.UnloadAsset(storedRef.Sprite);
					storedRef.Sprite = null;
				}
			}
		}

		#endregion
	}
}

/*
 * Replaces "[PLATFORM]" tags in localized text with rich-text glyphs for Rewired actions, one tag
 * per action in order. For each action it finds the player's first element map. It tries the
 * joystick first when the player has one, then the keyboard, then the mouse. Devices other than
 * keyboard and mouse get a glyph from the ControllerGlyphs asset by hardware GUID and element id.
 * Any other device, or a missing glyph, falls back to the element name in bold.
 */
using System;
using System.Linq;
using System.Text;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;

namespace Prinelix.Language
{
    public class PlatformLocalizationHandler : IPlatformLocalizationHandler
    {
        private const string PLATFORM_TAG = "[PLATFORM]";
        private const string PLATFORM_COLOR_TAG_PARAMETER = "orange";

        [SerializeField]
        private ControllerGlyphs _glyphsAsset;

        /// <summary>
        /// Reused by every glyph lookup and cleared at the start of each one.
        /// </summary>
        private StringBuilder _builder = new StringBuilder();

        public PlatformLocalizationHandler(ControllerGlyphs glyphsAsset)
        {
            _glyphsAsset = glyphsAsset;
        }

        public string SubstituteControllerGlyphs(string text, int playerId, params int[] actions)
        {
            // A first action of -1 means none, and the text is returned untouched.
            if (actions != null && actions.Length > 0 && actions[0] != -1)
            {
                for (int i = 0; i < actions.Length; ++i)
                {
                    // Stops early once no tags remain; when there are fewer actions than tags, the
                    // extra tags stay in the text.
                    if (!text.Contains(PLATFORM_TAG))
                    {
                        break;
                    }

                    var action = actions[i];
                    var glyph = GetGlyph_RichText(playerId, action);

                    // An empty glyph leaves the tag in place, so the next action fills that same
                    // tag. Example: "[PLATFORM] or [PLATFORM]" with glyphs "A" then empty becomes
                    // "A or [PLATFORM]".
                    if (!string.IsNullOrEmpty(glyph))
                    {
                        text = text.ReplaceFirst(PLATFORM_TAG, glyph);
                    }
                }
            }

            return text;
        }

        private string GetGlyph_RichText(int playerId, int rewiredActionId)
        {
            if (rewiredActionId < 0)
            {
                return string.Empty;
            }

            var action = ReInput.mapping.GetAction(rewiredActionId);

            if (action == null)
            {
                Debug.LogError($"No action exists for id [{rewiredActionId}]");
                return string.Empty;
            }

            var player = ReInput.players.GetPlayer(playerId);

            _builder.Clear();
            ActionElementMap actionMap = null;

            if (player.HasJoystick())
            {
                actionMap = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, rewiredActionId, false);
            }

            if (actionMap == null)
            {
                actionMap = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, rewiredActionId, false);

                // A keyboard binding named "None" counts as unbound, so the mouse map is tried
                // instead.
                if (actionMap == null || actionMap.elementIdentifierName.Equals("None"))
                {
                    actionMap = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Mouse, rewiredActionId, false);
                }
            }

            var hits = 0;

            if (actionMap != null)
            {
                string controllerSpecificGlyph = null;

                // Only devices that are neither the keyboard nor the mouse are looked up in the
                // glyph asset.
                if (actionMap.controllerMap.controller.deviceInstanceGuid != ReInput.controllers.Keyboard.deviceInstanceGuid
                    && actionMap.controllerMap.controller.deviceInstanceGuid != ReInput.controllers.Mouse.deviceInstanceGuid)
                {
                    var glyphText = _glyphsAsset.GetGlyph_RichText(actionMap.controllerMap.hardwareGuid, actionMap.elementIdentifierId);

                    if (!string.IsNullOrEmpty(glyphText))
                    {
                        controllerSpecificGlyph = glyphText;
                    }
                }

                if (string.IsNullOrWhiteSpace(controllerSpecificGlyph))
                {
                    controllerSpecificGlyph = $"<b>{actionMap.elementIdentifierName}</b>";
                }

                _builder.Append(controllerSpecificGlyph);

                if (hits++ > 0)
                {
                    _builder.Append(" ");
                }
            }

            // Reached when no map was found on any controller type; the error is logged and an
            // empty string makes the caller leave the tag unchanged.
            if (hits == 0)
            {
                Debug.LogError(string.Format("No <b><i>enabled</i></b> action->element maps for [{0}/{1}]", action.id, action.name));
                return string.Empty;
            }

            return _builder.ToString();
        }

    }
}

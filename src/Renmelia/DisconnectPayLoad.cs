/*
 * Remembers the reason for the latest disconnect for a short window and turns it into error-dialog
 * text. Set stamps the reason with unscaled time, and Get returns it only while it is fresh.
 * TryGetDisconnectDialog maps the fresh reason to a title and a localized or fixed content string,
 * and reports whether a dialog should be shown.
 */
using System;
using Prinelix.Language;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Scripting;
using Object = UnityEngine.Object;

namespace Renmelia
{
    public class DisconnectPayLoad
    {
        public static readonly string TITLE = "TEXT_ERROR";
        public static readonly string CONNECTION_ERROR = "ConnectionError";
        public static readonly string KICKED_BY_SERVER_MESSAGE = "KICKED_BY_SERVER_MESSAGE";
        /// <summary>
        /// Seconds a stored reason stays valid; it is a mutable static, so changing it affects
        /// every instance at once.
        /// </summary>
        public static float PERSISTENCE = 3f;

        /// <summary>
        /// Null until the first Set, so Get returns null before any disconnect has been recorded.
        /// </summary>
        DisconnectDetail? _disconnectDetail = null;
        float _setTime = 0f;

        public void Set(DisconnectDetail disconnectDetail)
        {
            _disconnectDetail = disconnectDetail;
            _setTime = Time.unscaledTime; 
        }

        public DisconnectDetail? Get()
        {
            // The comparison is strict: with PERSISTENCE 3 and Set at 10 s, Get returns the reason
            // at 13 s and null at 13.1 s.
            return Time.unscaledTime - _setTime > PERSISTENCE ? null : _disconnectDetail; 
        }

        public bool TryGetDisconnectDialog(out string title, out string content)
        {
            DisconnectDetail? disconnectDetail = Get();
            if(disconnectDetail != null)
            {
                switch(disconnectDetail)
                {
                    // A deliberate disconnect produces no dialog: both strings are empty and the
                    // result is false, the only false outcome.
                    case DisconnectDetail.Intended:
                        {
                            title = content = string.Empty; 
                            return false; 
                        }
                    // Each timeout reason passes its enum name as the single argument to the
                    // DISCONNECTED_INTERNAL localization key.
                    case DisconnectDetail.Timeout_PalmSegments:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true;
                        }
                    case DisconnectDetail.Timeout_Fence:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true;
                        }
                    case DisconnectDetail.Timeout_MissionStart:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true; 
                        }
                    case DisconnectDetail.Timeout_Messages:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true;
                        }
                    case DisconnectDetail.Timeout_StayAlive:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true;
                        }
                    case DisconnectDetail.Timeout_Linking:
                        {
                            title = TITLE;
                            content = Localization.GetLanguageHandler().Localize("DISCONNECTED_INTERNAL", new string[]{disconnectDetail.ToString()});
                            return true;
                        }
                    case DisconnectDetail.Kicked_By_Server:
                        {
                            title = TITLE;
                            // Unlike the timeout cases, this content is the key itself and is not
                            // localized.
                            content = "TEXT_DISCONNECTED";
                            return true;
                        }
                }
            }

            // Reached when the reason is missing, expired or not handled above; the generic dialog
            // is still shown.
            title = TITLE; 
            content = "TEXT_DISCONNECTED";
            return true;
        }

        public string GetDisconnetDialogContent()
        {
            return string.Empty; 
        }
    }
}

/*
 * Game action configured in the inspector and read-only at runtime: both descriptions are chosen
 * as localization terms and the element id from a Rewired action dropdown. DoAction forwards the
 * target object to a serialized UnityEvent.
 */
using Prinelix.Language;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
    [Serializable]
    public class SceneGameAction : IGameAction
    {
        [SerializeField, LocalizationTermDropdown, LocalizationTermPreview]
        private string _playerActionRequiredDescription;
        public string PlayerActionRequiredDescription { get { return this._playerActionRequiredDescription; } }

        [SerializeField, RewiredActionDropdown]
        private int _elementRequiredId;
        public int ElementRequiredId { get { return this._elementRequiredId; } }

        [SerializeField, LocalizationTermDropdown, LocalizationTermPreview]
        private string _resultingActionDescription;
        public string ResultingActionDescription { get { return this._resultingActionDescription; } }

        [SerializeField]
        private GameActionEvent _action;

        /// <summary>
        /// Listeners wired to _action in the inspector receive the target object.
        /// </summary>
        public void DoAction(IBase obj)
        {
            this._action?.Invoke(obj);
        }
    }
}

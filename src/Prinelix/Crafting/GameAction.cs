/*
 * Runtime game action whose descriptions, required element id and delegate are set by code;
 * DoAction hands the target to that delegate and does nothing when none is set.
 */
using Prinelix.Language;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Serializable UnityEvent taking the target object, so listeners wired in the inspector can
    /// receive it.
    /// </summary>
    [Serializable]
    public class GameActionEvent : UnityEvent<IBase> { }

    public class GameAction : IGameAction
    {
        public string PlayerActionRequiredDescription { get; set; }
        public int ElementRequiredId { get; set; }
        public string ResultingActionDescription { get; set; }

        public Action<IBase> Action { get; set; }

        public void DoAction(IBase obj)
        {
            this.Action?.Invoke(obj);
        }
    }
}

/*
 * Describes one hanging slot of the smoker: an inspector-set transform that attached food is
 * aligned to, plus the Smoking currently hanging there.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class SmokableAttachingPosition
    {
        // *******************************************************************************************************************
        //
        // FIELDS
        // ------
        //
        // *******************************************************************************************************************

        [SerializeField] Transform _attachingPosition;

        /// <summary>
        /// Null marks the slot as free; the smoker sets and clears it on attach, detach and pickup.
        /// </summary>
        public Smoking Smokable;
 
        // *******************************************************************************************************************
        //
        // PROPERTIES
        // ----------
        //
        // *******************************************************************************************************************

        public Transform AttachingPosition {
            get { return _attachingPosition; }
        }
    }
}

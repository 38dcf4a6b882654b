/*
 * Turns a pointer click on this UI object into a FellThrough event, closing the TestingConsole
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

using Prinelix.Developer;

namespace Prinelix.UI
{
    public class UIFallthrough : MonoBehaviour, IPointerClickHandler
    {
        public event Action FellThrough;

        protected virtual void OnFellThrough()
        {
            FellThrough?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            TestingConsole.Close();
            
            OnFellThrough();
        }
    }
}

/*
 * Moves a marker image onto whichever UI object the event system has selected, and hides it when
 * nothing is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
  public class ButtonMarker : MonoBehaviour
  {
    #region Unity
    [SerializeField] private Image _marker;

    private GameObject _previous;

    private void Update()
    {
      var current = EventSystem.current.currentSelectedGameObject;

      if (current == null)
      {
        _marker.enabled = false;
        // Detaching the marker keeps it from being destroyed along with a former parent button.
        _marker.transform.SetParent(null, false);
        _previous = null;
        return;
      }

      // Clearing _previous above means a reselected object is reparented even if it was selected
      // before.
      if (current != _previous)
      {
        SetPosition(current.transform as RectTransform);
        _previous = current;
      }
    }
    #endregion

    public void SetPosition(RectTransform rect)
    {
      if (rect == null) return;

      _marker.transform.SetParent(rect, false);
      _marker.rectTransform.anchoredPosition3D = new Vector3(16f, 0f, 0f);
      _marker.enabled = true;
    }
  }
}

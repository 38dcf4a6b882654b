/*
 * Base for presenters that receive a view adapter at runtime through SetView.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public abstract class ControllerBase : MonoBehaviour
  {
    public abstract void SetView(ViewAdapterBase view);
  }
}

/*
 * Canvas group wrapper. The lowercase transform lets a Unity Component satisfy it directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
  public interface ICanvasGroupViewAdapter
	{
	    Transform transform { get; }
	    bool Interactable { get; set; }
	    float Alpha { get; set; }
	}
}

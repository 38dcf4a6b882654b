// The map editor's 3D interface for placing and moving objects.
using UnityEngine;

namespace LE_LevelEditor.UI
{
    /// <summary>
    /// The in-world interface of object editing, which the level logic holds.
    /// </summary>
    public class LE_GUI3dObject : MonoBehaviour
    {
    }
}

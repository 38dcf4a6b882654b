// The map editor's 3D interface for editing the terrain.
using UnityEngine;

namespace LE_LevelEditor.UI
{
    /// <summary>
    /// The in-world interface of terrain editing, which the level logic holds.
    /// </summary>
    public class LE_GUI3dTerrain : MonoBehaviour
    {
    }
}

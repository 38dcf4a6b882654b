/*
 * Pushes one color to every held GraphicViewAdapterBase, gathering them from its children,
 * inactive ones included, when none were assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI {
    public class GraphicsGroup : MonoBehaviour {
        [SerializeField]
        private GraphicViewAdapterBase[] _graphics;

        public void SetColor(Color color) {
            if (_graphics == null) {
                _graphics = GetComponentsInChildren<GraphicViewAdapterBase>(true);
            }
            for (int i = 0; i < _graphics.Length; ++i) {
                _graphics[i].Color = color;
            }
        }
    }
}

/*
 * Moves this RectTransform each frame to follow the mouse, scaling screen pixels to the canvas
 * scaler's reference resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMouseFollow : MonoBehaviour
{
    [SerializeField] private CanvasScaler _canvasScaler;

    private void Update() {
        // Example: mouse x 960 on a 1920-wide screen with reference width 1280 gives 640.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(
	        Input.mousePosition.x * _canvasScaler.referenceResolution.x / Screen.width,
	        Input.mousePosition.y * _canvasScaler.referenceResolution.y / Screen.height
        );
    }
}

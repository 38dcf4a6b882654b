/*
 * Each frame, even in edit mode, shrinks this camera's viewport to a right-aligned strip whose
 * width is screen height divided by width.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayerPreviewCameraScaler : MonoBehaviour
{
    private Camera _camera;

    private void Update()
    {
        if (_camera == null)
            _camera = GetComponent<Camera>();

        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // At 1920x1080 the ratio is 0.5625, so the strip starts at x 0.4375; a portrait screen
        // clamps to 1 and fills the whole view.
        float ratio = Mathf.Clamp01(screenSize.y / screenSize.x);
        _camera.rect = new Rect(Mathf.Clamp01(1 - ratio), 0, ratio, 1);
    }
}

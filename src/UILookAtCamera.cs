/*
 * Before the main or player camera renders, turns this object toward it, hooked to
 * Camera.onPreRender only while enabled.
 */
using UnityEngine;

public class UILookAtCamera : MonoBehaviour {
  private void OnEnable() {
    Camera.onPreRender += Camera_OnPreRender;
  }

  private void OnDisable() {
    Camera.onPreRender -= Camera_OnPreRender;
  }

  // Only rotate around Y axis
  private void Camera_OnPreRender(Camera camera) {
    if (camera == null || (!camera.CompareTag("MainCamera") && !(camera.CompareTag("PlayerCamera")))) {
      return;
    }

    var relativePos = camera.transform.position - transform.position;
    relativePos.x = 0;
    relativePos.z = 0;
    // Subtracting the height gap puts the target level with this object.
    transform.LookAt(camera.transform.position - relativePos);
  }
}

/*
 * Free-flying camera. While the cursor is locked, mouse movement builds up yaw and pitch, and the
 * rotation eases toward that target each frame. The movement axes move along the camera's facing,
 * and Q/E climb or sink along world up. Shift multiplies speed and Alt scales it down. Insert or
 * Escape toggles the cursor lock, which also turns mouse look on or off.
 */
using UnityEngine;

public class ExtendedFlycam : MonoBehaviour
{
    /// <summary>
    /// Degrees per second for a full mouse axis value.
    /// </summary>
    public float cameraSensitivity = 90f;
    public float climbSpeed = 4f;
    public float normalMoveSpeed = 10f;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3f;

    /// <summary>
    /// Accumulated angles in degrees; yaw is never wrapped or clamped, and pitch is clamped every
    /// frame.
    /// </summary>
    private float rotationX = 0.0f;
    private float rotationY = 0.0f;

    void Start ()
    {
        CursorUtils.LockState = CursorLockMode.Locked;
        CursorUtils.Visible = false;
    }

    void Update ()
    {
        // Mouse look is ignored while the cursor is free, so clicking around does not turn the
        // view.
        if (CursorUtils.LockState != CursorLockMode.None)
        {
            rotationX += Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
            rotationY += Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
        }
        // Pitch is held within straight up and straight down to stop the view flipping over.
        rotationY = Mathf.Clamp (rotationY, -90, 90);
 
        Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
        // Rotating about Vector3.left rather than right makes positive mouse Y pitch the view
        // upward.
        Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
 
        // Yaw is applied about world up before pitch. The blend factor is about 0.083 at 60 fps,
        // so roughly 8% of the remaining turn is covered each frame.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, xQuaternion * yQuaternion, Time.deltaTime * 5);

        // Shift is tested first, so holding Shift and Alt together gives the fast speed.
        if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // With defaults, 10 * 3 = 30 units per second at full axis and a climb of 12 units per
            // second.
            transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;

            if (Input.GetKey (KeyCode.Q)) { transform.position += Vector3.up * climbSpeed * fastMoveFactor * Time.deltaTime; }
            if (Input.GetKey (KeyCode.E)) { transform.position -= Vector3.up * climbSpeed * fastMoveFactor * Time.deltaTime; }
        }
        else if (Input.GetKey (KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            // With defaults, 10 * 0.25 = 2.5 units per second and a climb of 1 unit per second.
            transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;

            if (Input.GetKey (KeyCode.Q)) { transform.position += Vector3.up * climbSpeed * slowMoveFactor * Time.deltaTime; }
            if (Input.GetKey (KeyCode.E)) { transform.position -= Vector3.up * climbSpeed * slowMoveFactor * Time.deltaTime; }
        }
        else
        {
            transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;

            if (Input.GetKey (KeyCode.Q)) {transform.position += Vector3.up * climbSpeed * Time.deltaTime;}
            if (Input.GetKey (KeyCode.E)) {transform.position -= Vector3.up * climbSpeed * Time.deltaTime;}
        }

        // GetKeyDown fires once per press, so holding the key toggles only once.
        if (Input.GetKeyDown (KeyCode.Insert) || Input.GetKeyDown (KeyCode.Escape))
        {
            if (CursorUtils.LockState == CursorLockMode.None)
            {
                CursorUtils.LockState = CursorLockMode.Locked;
                CursorUtils.Visible = false;
            }
            else
            {
                CursorUtils.LockState = CursorLockMode.None;
                CursorUtils.Visible = true;
            }
        }
    }
}

/*
 * Static properties that pass reads and writes straight through to Unity's global cursor lock
 * state and visibility.
 */
using UnityEngine;

public static class CursorUtils
{
	private static CursorLockMode _lockState = Cursor.lockState;
	public static CursorLockMode LockState {
		get {
			return Cursor.lockState;
		}
		set {
			Cursor.lockState = value;
		}
	}

	private static bool _visible = Cursor.visible;
	public static bool Visible {
		get {
			return Cursor.visible;
		}
		set {
			Cursor.visible = value;
		}
	}
}

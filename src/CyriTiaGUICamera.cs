/*
 * Lazily finds or creates a single GUI camera and sets it up as an orthographic camera that frames
 * a screen-sized pixel area and draws only the GUI layer over earlier cameras.
 */
using UnityEngine;
using RalroRo.Otils;

public class CyriTiaGUICamera : MonoBehaviour {
	private static CyriTiaGUICamera instance;
	
	public static CyriTiaGUICamera Instance {
		get {
			if (instance == null) {
				// Reuses any camera component already in the scene; otherwise builds a "GUICamera"
				// object holding this component and a Camera.
				CyriTiaGUICamera o = FindObjectOfType<CyriTiaGUICamera>() ? FindObjectOfType<CyriTiaGUICamera>() : new GameObject("GUICamera", typeof(CyriTiaGUICamera), typeof(Camera)).GetComponent<CyriTiaGUICamera>();
				instance = o;
				return o;
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Sets the camera to default values
	/// </summary>
	public static void Set(Vector2 size) {
		// Centring the camera on the area with orthographicSize at half the height makes one unit
		// one pixel: for (1920, 1080) the camera sits at (960, 540, -500) and sees y 0 to 1080.
		Instance.camera.transform.localPosition = new Vector3(size.x/2f,size.y/2f,-500);
		Instance.camera.isOrthoGraphic = true;
		Instance.camera.orthographicSize = size.y/2f;
		Instance.camera.cullingMask = 1 << LayerHelper.NameToLayer("GUI");
		Instance.camera.clearFlags = CameraClearFlags.Depth;
	}
}

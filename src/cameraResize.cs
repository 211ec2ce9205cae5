using UnityEngine;

/// <summary>
/// On the scene camera "tk2dCameraMain": fits the camera to the screen's shape. mainController
/// calls ScaleCamera after every scene load.
/// </summary>
public class cameraResize : MonoBehaviour {

	public void ScaleCamera () {
		// Screens up to 3:2 (height / width of 1.5 or less) see 1920 units of height, taller ones
		// 2272, the heights constructedController's drag maths takes. The orthographic size is
		// half the seen height.
		float ratio = (float)Screen.height / (float)Screen.width;
		float camOrthSize = 2272;
		if (ratio <= 1.5f) {
			camOrthSize = 1920;
		}
		gameObject.GetComponent<Camera> ().orthographicSize = camOrthSize / 2;
	}
}

/*
 * On a left click in the Normal or LockTip state, casts a ray from this object's camera and sends
 * "Clicked" to any collider tagged "previewdie" that it hits.
 */
using UnityEngine;

public class ClickScript : MonoBehaviour {

	Camera cam;

	private void Update() {
		if (cam == null) {
			cam = gameObject.GetComponent<Camera>();
		}

		if (Input.GetMouseButtonDown(0)) {
			if (AppManager.AppState == AppManager.AppStates.Normal || AppManager.AppState == AppManager.AppStates.LockTip) {
				Ray r = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(r, out hit)) {
					if (hit.collider.tag.Equals("previewdie")) {
						hit.collider.gameObject.SendMessage("Clicked");
					}
				}
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			
		}
		
	}
}

using UnityEngine;

/// <summary>
/// Asks before quitting: its yes object quits, its no object or the back key closes it.
/// </summary>
public class ExitDialog : MonoBehaviour {
	public UiController uiController;

	void Update() {
		Collider2D collider = Input.GetMouseButtonDown(0) ? Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)) : null;
		if(collider != null && collider.gameObject.name == "yes") {
			Application.Quit();
		} else if(Input.GetKeyDown(KeyCode.Escape) || (collider != null && collider.gameObject.name == "no")) {
			gameObject.SetActive(false);
			uiController.setDialogShown(false);
		}
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Shows its object growing from nothing to its full size.
/// </summary>
public class ScaleAnimation : MonoBehaviour {
	private Vector3 fullSize;

	void Awake() {
		fullSize = transform.localScale;
	}

	public void scaleUp() {
		gameObject.SetActive(true);
		StartCoroutine("ScaleCoroutine");
	}

	IEnumerator ScaleCoroutine() {
		for(float scale = 0; scale < 1; scale += 0.1f) {
			transform.localScale = fullSize * scale;
			yield return new WaitForSeconds(0.03f);
		}
		transform.localScale = fullSize;
	}
}

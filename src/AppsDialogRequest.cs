using UnityEngine;
using System.Collections;

namespace dialogrequest {
	/// <summary>
	/// The menu dialog: counts rewarded points up on its text.
	/// </summary>
	public class AppsDialogRequest : MonoBehaviour {
		public void StartWinningsCounter(int points) {
			StartCoroutine("WinningsCounterCoroutine", points);
		}

		IEnumerator WinningsCounterCoroutine(int points) {
			TextMesh text = GetComponent<TextMesh>();
			for(int counted = 0; counted < points; counted += System.Math.Max(1, points / 10)) {
				text.text = counted + string.Empty;
				yield return new WaitForSeconds(0.05f);
			}
			text.text = points + string.Empty;
		}
	}
}

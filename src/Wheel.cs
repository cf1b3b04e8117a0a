using UnityEngine;
using System.Collections;

/// <summary>
/// One reel: doSpin turns it for spinTime, then it stops on face ResultIndex, or on a random face
/// when that is -1, and reports the face's name to the listener.
/// </summary>
public class Wheel : MonoBehaviour {
	public interface OnRotationFinishedListener {
		void onRotationFinished(string item);
	}

	public OnRotationFinishedListener RotationFinishedListener;
	public int ResultIndex = -1;
	// The symbol names on the strip, in the order of the table's symbolNames.
	public string[] faces;
	public float spinTime = 1;
	public int face;

	public void doSpin() {
		StartCoroutine("SpinCoroutine");
	}

	IEnumerator SpinCoroutine() {
		yield return new WaitForSeconds(spinTime);
		face = ResultIndex == -1 ? Random.Range(0, faces.Length) : ResultIndex;
		RotationFinishedListener.onRotationFinished(faces[face]);
	}
}

public class MyUtils {
	/// <summary>
	/// Shuffles the array in place.
	/// </summary>
	public static void shuffleArray(float[] array) {
		for(int i = array.Length - 1; i > 0; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			float swapped = array[i];
			array[i] = array[j];
			array[j] = swapped;
		}
	}
}

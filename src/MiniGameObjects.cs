using UnityEngine;
using System;

namespace minigame {
	/// <summary>
	/// The pick game between spins: Init deals the chosen game's prizes over the picks, and a tap on a
	/// pick pays the prize under it through OnWin (a negative prize is a loss).
	/// </summary>
	public class MiniGameObjects : MonoBehaviour {
		public delegate void WinAction(float[] amount);
		public static event WinAction OnWin;
		public static event Action OnCancel;

		public GameObject[] picks;

		// The prizes of games 1 to 5.
		private static readonly float[][] gamePrizes = {
			new float[] {100, 0, -50},
			new float[] {200, 0, -100},
			new float[] {150, 0, -75},
			new float[] {300, 0, -150},
			new float[] {500, 0, -250}
		};
		private int game;
		// Null once a pick is taken, until the next Init.
		private float[] prizes;

		public void setMiniGame(int game) {
			this.game = game;
		}

		public void Init() {
			prizes = (float[])gamePrizes[game - 1].Clone();
			MyUtils.shuffleArray(prizes);
		}

		public void ShowMiniGame() {
			gameObject.SetActive(true);
		}

		public void CloseMiniGame() {
			gameObject.SetActive(false);
		}

		void Update() {
			Collider2D collider = Input.GetMouseButtonDown(0) ? Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)) : null;
			if(collider == null || prizes == null) {
				return;
			}
			int pick = Array.IndexOf(picks, collider.gameObject);
			if(pick >= 0) {
				float prize = prizes[pick];
				prizes = null;
				OnWin(new float[] {prize});
			} else if(collider.gameObject.name == "cancel") {
				prizes = null;
				OnCancel();
			}
		}
	}
}

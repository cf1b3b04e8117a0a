/*
 * Drives the one shared scene through Scene.Command and checks the credits, bet, dialogs,
 * mini-games, free coins and paytable against SlotsPreferences and the variation6 table. The
 * static constructor points persistentDataPath at a fresh temporary folder and seeds credits and
 * sound before Build, so the start report shows those values and not a saved file. All tests share
 * one scene and one preferences instance, so many begin with Ready to set credits, spin count and
 * bet. Expected payouts come from table.getPayout on the faces the reels stopped on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One scene for the whole run, as the start builds it: UiController adds its handlers to static
/// events in Awake, so a second scene would answer every mini-game too.
/// </summary>
public class SlotTests {
	static readonly string startReport;
	static readonly string tableText = Resources.Load<TextAsset>("tables/variation6").text;
	static readonly Variation table = JsonConvert.DeserializeObject<Variation>(tableText);
	static float lastPrize;

	static SlotsPreferences Prefs => SlotsPreferences.Instance;

	static SlotTests() {
		// Has to come before the first use of Prefs, since Instance reads player.json from this
		// folder on first use.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Prefs.Credits = 777;
		Prefs.Sound = 0;
		Scene.Build();
		startReport = Scene.Report();
		// Records the prize of every pick so the mini-game test can check the credits against it.
		minigame.MiniGameObjects.OnWin += amount => lastPrize = amount[0];
	}

	static float Credits() => float.Parse(Scene.Text("credits"));

	static bool Open(string name) => Scene.objects[name].activeSelf;

	static int[] Faces() => Scene.ui.reelObjects.Select(reel => reel.GetComponent<Wheel>().face).ToArray();

	/// <summary>
	/// The tap is seen only by the next frame, which Scene.Command or the caller's frame loop runs.
	/// </summary>
	static void Tap(string name) => PlayerLoop.Tap(Scene.objects[name].transform.position);

	/// <summary>
	/// A spin count of 1 keeps the few spins a test makes short of a mini-game tier (the first is
	/// 5).
	/// </summary>
	static void Ready(float credits, int bet = 1) {
		Prefs.Credits = credits;
		Prefs.SpinCount = 1;
		Scene.ui.updateCredits();
		// betone steps the bet 1, 2, 3, 1, so this ends once the wanted bet shows.
		while(Scene.Text("bet") != bet.ToString()) {
			Scene.Command("betone");
		}
	}

	[Fact]
	public void StartShowsTheSavedCreditsAndSoundAndMakesTheGuestProfile() {
		Assert.StartsWith("credits 777 |", startReport);
		Assert.Contains("sound ui/button_audio ambience off", startReport);
		Assert.Equal("Guest", Prefs.User);
		Assert.False(Prefs.PlayerPrefsFirstTime);
	}

	[Fact]
	public void SpinTakesTheBetAndPaysTheDrawnFacesByTheTable() {
		// Each row holds three faces and then its count, as the weight-table test shows.
		int[][] weights = JObject.Parse(tableText)["weightTable"].ToObject<int[][]>();
		Ready(1000, 2);
		for(int spin = 0; spin < 50; spin++) {
			Prefs.SpinCount = 1;
			float before = Prefs.Credits;
			List<float> shown = new List<float>();
			// Records the credits shown on each frame, to check the display never runs ahead of
			// the balance.
			Scene.Command("spin", () => shown.Add(Credits()));
			Assert.Contains(weights, weight => weight.Take(3).SequenceEqual(Faces()));
			// getPayout gives -1 when no row matches; Math.Max makes that 0.
			float payout = Math.Max(0, table.getPayout(2, Faces()));
			Assert.Equal(before - 2 + payout, Prefs.Credits);
			Assert.Equal(Prefs.Credits, Credits());
			Assert.True(shown.Max() <= Prefs.Credits);
			if(payout > 0) {
				// A payout of 1000 or more shows the big animation, 50 or more the medium one, and
				// less the small one; 10 gives index 0.
				Assert.True(Scene.ui.winAnimations[payout >= 1000 ? 2 : payout >= 50 ? 1 : 0].gameObject.activeSelf);
				return;
			}
		}
		Assert.Fail("no win in 50 spins");
	}

	[Fact]
	public void NoSpinOrBetChangeWhileASpinRunsNorASpinWhenCreditsAreShort() {
		// One credit cannot cover a bet of 2, so the spin is refused and nothing is taken.
		Ready(1, 2);
		Scene.Command("spin");
		Assert.Equal(1, Prefs.Credits);
		Ready(10);
		string[] taps = { "spin", "betone", "betmax" };
		int frame = 0;
		// Taps spin, betone and betmax on the first three frames while the reels turn; the bet
		// stays 1 and only one bet of 1 is taken.
		Scene.Command("spin", () => { if(frame < 3) Tap(taps[frame++]); });
		Assert.Equal("1", Scene.Text("bet"));
		Assert.Equal(9 + Math.Max(0, table.getPayout(1, Faces())), Prefs.Credits);
	}

	[Fact]
	public void BetOneCyclesOneTwoThree() {
		Ready(10);
		List<string> bets = new List<string>();
		for(int i = 0; i < 3; i++) {
			Scene.Command("betone");
			bets.Add(Scene.Text("bet"));
		}
		// The bet wraps from 3 back to 1.
		Assert.Equal(new[] { "2", "3", "1" }, bets);
	}

	[Fact]
	public void BetMaxBetsWhatTheCreditsCoverAndSpins() {
		Ready(2);
		Scene.Command("betmax");
		Assert.Equal("2", Scene.Text("bet"));
		// With 2 credits betmax bets both and spins, leaving only the payout at bet 2.
		Assert.Equal(Math.Max(0, table.getPayout(2, Faces())), Prefs.Credits);
		Ready(0);
		Scene.Command("betmax");
		// With no credits the bet shows 0 and nothing is taken.
		Assert.Equal("0", Scene.Text("bet"));
		Assert.Equal(0, Prefs.Credits);
	}

	[Fact]
	public void AudioMutesAndUnmutes() {
		// Sound was set to 0 in the static constructor, so the first tap turns it to 1 and starts
		// the ambience.
		Scene.Command("audio");
		Assert.Equal(1, Prefs.Sound);
		Assert.Contains("sound ui/button_audio_off ambience on", Scene.Report());
		Scene.Command("audio");
		Assert.Equal(0, Prefs.Sound);
		Assert.Contains("sound ui/button_audio ambience off", Scene.Report());
	}

	[Fact]
	public void BackClosesTheMenuAndOpensTheExitDialogThatNoOrBackCloses() {
		bool quit = false;
		Application.quitting += () => quit = true;
		Scene.Command("menu");
		Assert.True(Open("menudialog"));
		// With the menu open, back closes only the menu; the next back opens the exit dialog.
		Scene.Command("back");
		Assert.False(Open("menudialog"));
		foreach(string close in new[] { "no", "back" }) {
			Scene.Command("back");
			Assert.True(Open("exit"));
			Scene.Command(close);
			Assert.False(Open("exit") || Scene.ui.dialogShown);
		}
		Scene.Command("back");
		Scene.Command("yes");
		Assert.True(quit);
		// Quit only raised quitting, so the exit dialog is still open; no closes it for the tests
		// that follow.
		Scene.Command("no");
	}

	[Fact]
	public void ATapDuringTheWinCountShowsTheFinalBalanceAtOnceAndADueMiniGame() {
		Ready(1000, 3);
		int framesSinceTap = -1;
		float shownAfterTap = 0;
		for(int spin = 0; spin < 50 && framesSinceTap < 0; spin++) {
			Prefs.SpinCount = 1;
			Scene.Command("spin", () => {
				// framesSinceTap stays -1 until paid turns nonzero, when the win count is running;
				// then betone is tapped, and the credits shown on the next frame must already be
				// the full balance.
				if(framesSinceTap >= 0 && ++framesSinceTap == 1) {
					shownAfterTap = Credits();
				} else if(framesSinceTap < 0 && Scene.Text("paid") != "0") {
					framesSinceTap = 0;
					Tap("betone");
				}
			});
		}
		Assert.Equal(Prefs.Credits, shownAfterTap);
		Assert.Equal("0", Scene.Text("paid"));
		// A spin tapped when the count ends on a mini-game opens it, and no spin starts under it.
		bool tapped = false;
		for(int spin = 0; spin < 50 && !tapped; spin++) {
			Scene.Command("cancel");
			// From 3, two spins bring the count to 5, the first tier, so the mini-game is due when
			// the second spin's count ends.
			Prefs.SpinCount = 3;
			Prefs.NextMiniGame = 0;
			Scene.Command("spin");
			Scene.Command("spin", () => {
				if(!tapped && Scene.Text("paid") != "0") {
					tapped = true;
					Tap("spin");
				}
			});
		}
		bool miniGameOpen = Open("minigame");
		// Closes the mini-game before the asserts, so later tests start without it.
		Scene.Command("cancel");
		Assert.True(miniGameOpen);
		// Still 5 after two spins, so the spin tapped during the count never started.
		Assert.Equal(5, Prefs.SpinCount);
	}

	[Fact]
	public void AMiniGameComesAtTheTierSpinCountAndItsPickIsAddedOrTakenButNeverBelowZero() {
		HashSet<int> outcomes = new HashSet<int>();
		for(int pick = 0; pick < 30 && outcomes.Count < 3; pick++) {
			Ready(10);
			Prefs.SpinCount = 4;
			Prefs.NextMiniGame = 0;
			Scene.Command("spin");
			Assert.True(Open("minigame"));
			Assert.Equal(1, Prefs.NextMiniGame);
			float before = Prefs.Credits;
			List<float> shown = new List<float>();
			Scene.Command("pick1", () => shown.Add(Credits()));
			// Credits never drop below zero: 9 before and a prize of -50 gives 0.
			Assert.Equal(Math.Max(0, before + lastPrize), Prefs.Credits);
			Assert.Equal(Prefs.Credits, Credits());
			Assert.False(Open("minigame") || Scene.ui.dialogShown);
			if(lastPrize > 0) {
				// A positive prize counts up in steps of at most a tenth of it.
				Assert.All(shown.Zip(shown.Skip(1)), step => Assert.True(step.Second - step.First <= lastPrize / 10));
			}
			// Picks go on until a win, a zero and a loss have all been seen, or 30 picks are done.
			outcomes.Add(Math.Sign(lastPrize));
		}
		Assert.Equal(3, outcomes.Count);
	}

	[Fact]
	public void CancelOrBackClosesTheMiniGameWithoutAChange() {
		Ready(10);
		foreach(string command in new[] { "cancel", "back" }) {
			Scene.ui.showMiniGame();
			Scene.Command(command);
			Assert.False(Open("minigame") || Scene.ui.dialogShown);
			Assert.Equal(10, Prefs.Credits);
		}
	}

	[Fact]
	public void TheFiveMiniGamesComeInAShuffledOrder() {
		HashSet<string> orders = new HashSet<string>();
		// With no order saved, showing the mini-game deals a new order, which must hold games 1 to
		// 5.
		Prefs.MiniGameOrder = null;
		for(int round = 0; round < 10; round++) {
			for(int game = 0; game < 5; game++) {
				Scene.ui.showMiniGame();
				Scene.Command("cancel");
			}
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Prefs.MiniGameOrder.OrderBy(game => game));
			orders.Add(string.Join(",", Prefs.MiniGameOrder));
		}
		Assert.True(orders.Count > 1);
	}

	[Fact]
	public void FreeCoinsPayInTurnOnlyAfterTheRechargePeriod() {
		Ready(0);
		Prefs.FreeCoinsIndex = 1;
		Prefs.LastTime = 0;
		// The first claim after LastTime 0 pays 250 and a second claim at once pays 0; each rewind
		// by a recharge period plus 1 makes the next claim due, paying 500, 750 and then 250
		// again, 1750 in all from 0 credits.
		List<float> paid = new List<float> { Scene.ui.GiveCreditBonus(), Scene.ui.GiveCreditBonus() };
		for(int claim = 0; claim < 3; claim++) {
			Prefs.LastTime -= Prefs.RechargePeriod + 1;
			paid.Add(Scene.ui.GiveCreditBonus());
		}
		Assert.Equal(new float[] { 250, 0, 500, 750, 250 }, paid);
		Assert.Equal(1750, Prefs.Credits);
	}

	[Fact]
	public void RewardAddsCreditsWithAMessageForTwoSecondsAndCountsOnTheOpenMenu() {
		Ready(10);
		Scene.Command("reward 40");
		float shownAt = Time.time;
		Assert.Equal("50", Scene.Text("credits"));
		Assert.Contains("open: message \"40\": credits have been added to your account", Scene.Report());
		// The message is still open after 1.9 seconds; the empty command then runs frames until
		// its timer ends and it closes.
		while(Time.time < shownAt + 1.9f) {
			PlayerLoop.Frame();
		}
		Assert.True(Open("message"));
		Scene.Command("");
		Assert.False(Open("message"));
		Scene.Command("menu");
		// With the menu open, the reward also counts up on the menu's text, which ends at 30.
		Scene.Command("reward 30");
		Scene.Command("");
		Assert.Equal("30", Scene.Text("menudialog"));
		Scene.Command("back");
	}

	[Fact]
	public void PauseSavesAndResumeReadsBack() {
		Ready(321);
		// Losing focus saves the data; resume reads the file back, replacing 5 with the saved 321.
		Scene.Command("pause");
		Prefs.Credits = 5;
		Scene.Command("resume");
		Assert.Equal(321, Prefs.Credits);
	}

	[Fact]
	public void GetPayoutPaysTheFirstMatchingRowTimesTheBet() {
		Assert.Equal(1500, table.getPayout(3, new[] { 0, 0, 0 }));
		Assert.Equal(10, table.getPayout(2, new[] { 3, 3, 4 }));
		Assert.Equal(4, table.getPayout(2, new[] { 3, 0, 4 }));
		// -1 means no row matched.
		Assert.Equal(-1, table.getPayout(1, new[] { 4, 3, 3 }));
	}

	[Fact]
	public void TheWeightTableComesUpExactlyItsCountsOverOnePass() {
		Variation variation = JsonConvert.DeserializeObject<Variation>("{weightTable: [[0, 1, 2, 3], [2, 2, 2, 1], [4, 3, 1, 2]]}");
		// Six draws use up the counts 3, 1 and 2, so one pass yields each row exactly its count.
		Dictionary<string, int> drawn = Enumerable.Range(0, 6).GroupBy(draw => string.Join(",", variation.getWeightedFaces())).ToDictionary(faces => faces.Key, faces => faces.Count());
		Assert.Equal(new Dictionary<string, int> { { "0,1,2", 3 }, { "2,2,2", 1 }, { "4,3,1", 2 } }, drawn);
		// A variation with no weight table draws null.
		Assert.Null(new Variation().getWeightedFaces());
	}

	[Fact]
	public void GetBonusWinsWithTheBetsChanceAndNeverOutsideBetsOneToThree() {
		// Bets 0 and 4, outside 1 to 3, never win a bonus.
		Assert.Equal(0, table.getBonus(0) + table.getBonus(4));
		Assert.InRange(Enumerable.Range(0, 4000).Count(draw => table.getBonus(3) > 0), 350, 650);
	}

	[Fact]
	public void GetInitialFacesTakesRowsOneZeroTwoForEachReel() {
		Variation variation = new Variation { paytable = new[] { new[] { 1, 2, 3, 0 }, new[] { 4, 5, 6, 0 }, new[] { 7, 8, 9, 0 } } };
		// Each reel takes its column from rows 1, 0 and 2 in that order: reel 0 gives 4, 1, 7.
		Assert.Equal(new[] { 4, 1, 7, 5, 2, 8, 6, 3, 9 }, variation.getInitialFaces());
	}
}

// The start: does Unity's part for the slot screen. It builds the scene's objects as the scene would,
// starts them through the stand-in's player loop, then turns each typed line into a tap, the back
// key, an ad reward, a free-coins claim or a focus change, and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene {
	/// <summary>
	/// Filled by Build, which sets it first; a second Build sees it set and returns at once.
	/// </summary>
	public static UiController ui;
	/// <summary>
	/// Every object Make creates, keyed by name; commands and reports look objects up here, and a
	/// repeated name replaces the earlier entry.
	/// </summary>
	public static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	public static void Main() {
		bool quit = false;
		// Application.Quit, reached through the exit dialog's yes, sets the flag so the loop stops
		// after printing that command's report.
		Application.quitting += () => quit = true;
		Build();
		Console.WriteLine(Report());
		// Ends on end of input as well as on quit.
		for(string line; !quit && (line = Console.ReadLine()) != null; ) {
			Command(line);
			Console.WriteLine(Report());
		}
	}

	static GameObject Make(string name, GameObject parent = null, bool tappable = false) {
		GameObject made = new GameObject(name);
		// Each object sits 2 units right of the one made before it, so with scale 1 their tap
		// boxes (half-width 0.5) never overlap and a tap at an object's position hits only it; the
		// third object made sits at x 4.
		made.transform.position = new Vector3(objects.Count * 2, 0, 0);
		made.transform.parent = parent?.transform;
		if(tappable) {
			made.AddComponent<Collider2D>();
		}
		return objects[name] = made;
	}

	static GameObject MakeText(string name, string text) {
		GameObject made = Make(name);
		made.AddComponent<TextMesh>().text = text;
		return made;
	}

	public static void Build() {
		if(ui != null) {
			return;
		}
		ui = Make("controller").AddComponent<UiController>();
		ui.gameObject.AddComponent<SlotsServerRequest>();
		for(int i = 0; i < 3; i++) {
			Wheel wheel = Make("reel" + (i + 1)).AddComponent<Wheel>();
			wheel.faces = new[] { "seven", "bar", "bell", "cherry", "lemon" };
			// Spin times of 1, 1.5 and 2 seconds, so the reels stop one after another from the
			// left.
			wheel.spinTime = 1 + i * 0.5f;
			ui.reelObjects[i] = wheel.gameObject;
		}
		ui.textCreditObject = MakeText("credits", "");
		ui.textBetObject = MakeText("bet", "1");
		ui.textPaidObject = MakeText("paid", "0");
		// Named by UiController's own constants, so a typed command equal to a constant taps that
		// button.
		foreach(string button in new[] { UiController.bAudio, UiController.bBetMax, UiController.bBetOne, UiController.bMenu, UiController.bSpin }) {
			Make(button, null, true);
		}
		ui.soundButton = objects[UiController.bAudio];
		ui.soundButton.AddComponent<SpriteRenderer>();
		GameObject exit = Make("exit");
		ui.exitDialogComponent = exit.AddComponent<ExitDialog>();
		ui.exitDialogComponent.uiController = ui;
		// Children of exit, so OverlapPoint, which only looks at objects active in the hierarchy,
		// finds them only while exit is shown.
		Make("yes", exit, true);
		Make("no", exit, true);
		ui.messageDialog = Make("message").AddComponent<MessageDialog>();
		ui.menuDialogRequest = MakeText("menudialog", "");
		ui.menuDialogRequest.AddComponent<dialogrequest.AppsDialogRequest>();
		ui.miniGameObject = Make("minigame");
		ui.miniGameObject.AddComponent<minigame.MiniGameObjects>().picks = new[] { Make("pick1", ui.miniGameObject, true), Make("pick2", ui.miniGameObject, true), Make("pick3", ui.miniGameObject, true) };
		Make("cancel", ui.miniGameObject, true);
		ui.winAnimations = new[] { "winsmall", "winmedium", "winbig" }.Select(name => Make(name).AddComponent<ScaleAnimation>()).ToArray();
		ui.ambienceAudioSource = Make("ambience").AddComponent<AudioSource>();
		ui.ambienceAudioSource.loop = true;
		// Hidden before Load, so their behaviours are not woken until first shown.
		foreach(string hidden in new[] { "exit", "message", "menudialog", "minigame", "winsmall", "winmedium", "winbig" }) {
			objects[hidden].SetActive(false);
		}
		// Load wakes the active behaviours; the first Frame then calls their Start.
		PlayerLoop.Load();
		PlayerLoop.Frame();
	}

	/// <summary>
	/// Hands the command to the game, then runs frames until the spin and its count have ended, or a
	/// message has just opened.
	/// </summary>
	public static void Command(string line, Action eachFrame = null) {
		// The first word picks the command; reward needs a number as its second word, or int.Parse
		// or the index throws.
		string[] words = line.Trim().Split(' ');
		// Taken before the command, so a message already open does not end the frame loop below at
		// once.
		bool messageOpen = ui.messageDialog.gameObject.activeSelf;
		switch(words[0]) {
		case "back":
			PlayerLoop.Key(KeyCode.Escape);
			break;
		case "reward":
			MySingleton<UnityAdsExample>.Instance.PointsCallback(int.Parse(words[1]));
			break;
		case "bonus":
			ui.GiveCreditBonus();
			break;
		case "pause":
		case "resume":
			PlayerLoop.Focus(words[0] == "resume");
			break;
		default:
			// An unknown word, or an empty line, taps nothing but still runs frames, which lets
			// the game's timers move on.
			if(objects.TryGetValue(words[0], out GameObject tapped)) {
				PlayerLoop.Tap(tapped.transform.position);
			}
			break;
		}
		// At least one frame always runs, as the tap or key lasts only one frame; frames continue
		// while any coroutine is pending, unless a message opened during this command.
		do {
			PlayerLoop.Frame();
			eachFrame?.Invoke();
		} while(PlayerLoop.Busy && (messageOpen || !ui.messageDialog.gameObject.activeSelf));
	}

	public static string Text(string name) {
		return objects[name].GetComponent<TextMesh>().text;
	}

	public static string Report() {
		MessageDialog message = ui.messageDialog;
		IEnumerable<string> open = new[] { "exit", "menudialog", "minigame", "message" }.Where(name => objects[name].activeSelf)
			.Select(name => name == "message" ? $"message \"{message.Title}\": {message.Message}" : name == "menudialog" ? "menudialog " + Text(name) : name);
		// Each reel is shown by the name of the face it stopped on, faces[face].
		return $"credits {Text("credits")} | bet {Text("bet")} | paid {Text("paid")} | reels {string.Join(" ", ui.reelObjects.Select(reel => reel.GetComponent<Wheel>()).Select(wheel => wheel.faces[wheel.face]))}"
			+ $" | sound {ui.soundButton.GetComponent<SpriteRenderer>().sprite.name} ambience {(ui.ambienceAudioSource.isPlaying ? "on" : "off")} | open: {string.Join(", ", open)}";
	}
}

// Stand-in for the Unity engine, which can't run here: only the UnityEngine members that the game
// calls, each doing the plain thing (no rendering, no sound), and PlayerLoop, the stand-in's own
// player loop that the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
	}

	public struct Rect {
		public float width, height;
	}

	public enum KeyCode { None, Escape }

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Screen {
		public static int width = 1, height = 1, sleepTimeout;
	}

	public static class Time {
		public static float time { get; internal set; }
	}

	/// <summary>A tap or a key handed in by the host, seen for one frame.</summary>
	public static class Input {
		internal static bool tap;
		internal static KeyCode key;
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// The button number is ignored: any button reads as the host's tap, while Unity reports
		/// each mouse button apart.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => tap;
		public static bool GetKeyDown(KeyCode code) => key == code;
	}

	/// <summary>Screen and world are one to one.</summary>
	public class Camera {
		public static Camera main = new Camera();
		public Rect rect = new Rect { width = 1, height = 1 };
		public float orthographicSize = 5;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
		/// <summary>
		/// NextDouble stays below 1, so max itself never comes back, unlike Unity's float Range,
		/// where max is included.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Application {
		public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "slots")).FullName;
		public static event Action quitting;
		/// <summary>
		/// Only raises quitting; Unity would end the player.
		/// </summary>
		public static void Quit() => quitting?.Invoke();
	}

	public class GameObject {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public string name;
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public void SetActive(bool value) {
			activeSelf = value;
			PlayerLoop.Wake();
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			PlayerLoop.Wake();
			return component;
		}
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 position, localScale = new Vector3(1, 1, 1);
		public Transform parent;
	}

	/// <summary>A box of the object's scale around its position.</summary>
	public class Collider2D : Component {
		internal bool Holds(Vector2 point) => Math.Abs(point.x - transform.position.x) * 2 <= transform.localScale.x && Math.Abs(point.y - transform.position.y) * 2 <= transform.localScale.y;
	}

	public static class Physics2D {
		public static Collider2D OverlapPoint(Vector2 point) => GameObject.all.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider2D>()).FirstOrDefault(c => c != null && c.Holds(point));
	}

	public class TextMesh : Component {
		public string text;
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop, playOnAwake;
		public float volume;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		/// <summary>
		/// Plays at once and ignores the delay, where Unity waits that many seconds.
		/// </summary>
		public void PlayDelayed(float delay) => Play();
		public void Stop() => isPlaying = false;
	}

	/// <summary>The stand-in's own base of what Resources.Load finds.</summary>
	public class Asset {
		public string name;
		internal string file;
	}

	public class Sprite : Asset { }

	public class AudioClip : Asset { }

	public class TextAsset : Asset {
		public string text => File.ReadAllText(file);
	}

	/// <summary>Loads the files under the game's Resources folder, copied beside the program.</summary>
	public static class Resources {
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Asset, new() {
			string folder = Path.Combine(root, Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new T { name = path, file = file };
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;
		internal readonly List<Routine> routines = new List<Routine>();

		/// <summary>Runs the named coroutine with the value, if one is given; as in Unity, one whose parameters don't match is refused with an error and not run.</summary>
		public void StartCoroutine(string methodName, object value = null) {
			MethodInfo method = GetType().GetMethod(methodName, PlayerLoop.Any);
			object[] args = value == null ? new object[0] : new[] { value };
			if (method.GetParameters().Length != args.Length) {
				Console.Error.WriteLine($"StartCoroutine: {methodName} takes {method.GetParameters().Length} parameters, not {args.Length}");
				return;
			}
			Routine routine = new Routine { name = methodName, body = (IEnumerator)method.Invoke(this, args) };
			routines.Add(routine);
			PlayerLoop.Step(this, routine);
		}

		public void StopCoroutine(string methodName) {
			routines.RemoveAll(r => r.name == methodName);
		}
	}

	internal class Routine {
		public string name;
		public IEnumerator body;
		public float wake;
	}

	/// <summary>
	/// The stand-in's own player loop: Awake when an object is first active after the scene is
	/// loaded, Start before the first Update, Update each frame for active behaviours, then the
	/// coroutines whose wait has ended.
	/// </summary>
	public static class PlayerLoop {
		internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static bool loaded;

		static List<MonoBehaviour> Behaviours() => GameObject.all.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

		static void Call(MonoBehaviour behaviour, string method, params object[] args) => behaviour.GetType().GetMethod(method, Any)?.Invoke(behaviour, args.Length == 0 ? null : args);

		public static bool Busy => Behaviours().Any(b => b.routines.Count > 0);

		/// <summary>The scene is loaded: its active behaviours wake.</summary>
		public static void Load() {
			loaded = true;
			Wake();
		}

		internal static void Wake() {
			if (!loaded) {
				return;
			}
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.awoken && b.gameObject.activeInHierarchy)) {
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
		}

		internal static void Step(MonoBehaviour owner, Routine routine) {
			if (!routine.body.MoveNext()) {
				owner.routines.Remove(routine);
			} else {
				routine.wake = Time.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
			}
		}

		public static void Tap(Vector3 at) {
			Input.mousePosition = at;
			Input.tap = true;
		}

		public static void Key(KeyCode key) {
			Input.key = key;
		}

		public static void Focus(bool focus) {
			Behaviours().ForEach(b => Call(b, "OnApplicationFocus", focus));
		}

		public static void Frame() {
			Time.time += 0.02f;
			List<MonoBehaviour> live = Behaviours().Where(b => b.gameObject.activeInHierarchy).ToList();
			foreach (MonoBehaviour behaviour in live.Where(b => !b.started)) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in live.Where(b => b.gameObject.activeInHierarchy)) {
				Call(behaviour, "Update");
			}
			// Routines run whether their object is active or not, while Unity stops an object's
			// coroutines when it is deactivated.
			foreach (MonoBehaviour behaviour in Behaviours()) {
				foreach (Routine routine in behaviour.routines.ToList()) {
					if (routine.wake <= Time.time && behaviour.routines.Contains(routine)) {
						Step(behaviour, routine);
					}
				}
			}
			Input.tap = false;
			Input.key = KeyCode.None;
		}
	}
}

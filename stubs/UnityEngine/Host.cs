// Stand-in for the Unity engine: the host's part. Scenes registered by name and built in code, prefabs,
// the frame loop at a fixed step of 1/30 s (Start, Update, coroutines, Invoke, then Destroy and scene loads
// at the end of the frame), and the input script that plays the touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Host {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		static List<Tuple<MonoBehaviour, IEnumerator, int>> routines = new List<Tuple<MonoBehaviour, IEnumerator, int>>();
		internal static string pending;
		internal static bool additive, quit;
		static int frame;

		internal static string assets {
			get {
				for(DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
					if(Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) {
						return Path.Combine(d.FullName, "src", "Assets");
					}
				}
				return "Assets";
			}
		}

		// Takes an object that a scene hands to a script out of the scene: only its copies take part.
		public static GameObject Prefab(GameObject go) {
			foreach(Transform t in Tree(go.transform)) {
				objects.Remove(t.gameObject);
			}
			return go;
		}

		static List<Transform> Tree(Transform t) {
			return t.children.SelectMany(Tree).Prepend(t).ToList();
		}

		// Clears everything and builds the first scene.
		public static void Start(string scene) {
			objects.Clear();
			doomed.Clear();
			invokes.Clear();
			routines.Clear();
			pending = null;
			quit = Input.down = Input.held = Input.up = false;
			Input.key = null;
			Time.time = frame = 0;
			scenes[scene]();
		}

		public static void Run(string scene, TextReader script) {
			Start(scene);
			for(string line; !quit && (line = script.ReadLine()) != null;) {
				Do(line);
			}
			Do("wait 1");
		}

		// One command of the input script.
		public static void Do(string line) {
			string[] a = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if(a.Length == 0 || quit) {
				return;
			}
			Debug.Log("> " + string.Join(" ", a));
			Func<int, float> f = i => float.Parse(a[i], CultureInfo.InvariantCulture);
			switch(a[0]) {
			case "wait":
				for(int i = (int)Math.Round(f(1) * 30); i > 0; i--) {
					Frame();
				}
				break;
			case "tap":
				Touch(f(1), f(2), f(1), f(2), 0);
				break;
			case "drag":
				Touch(f(1), f(2), f(3), f(4), 10);
				break;
			case "key":
				Input.key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1]);
				Frame();
				Input.key = null;
				break;
			case "click":
				Click(a[1]);
				Frame();
				break;
			case "type":
				GameObject.Find(a[1]).GetComponent<UI.InputField>().text = string.Join(" ", a.Skip(2));
				break;
			default:
				Debug.Log("Unknown command " + a[0]);
				break;
			}
		}

		static void Touch(float x1, float y1, float x2, float y2, int steps) {
			Input.mousePosition = new Vector3(x1, y1);
			Input.down = Input.held = true;
			Frame();
			Input.down = false;
			for(int i = 1; i <= steps; i++) {
				Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
				Frame();
			}
			Input.held = false;
			Input.up = true;
			Frame();
			Input.up = false;
		}

		// A button is clicked while its object is active, no canvas above it is disabled, and where that canvas is
		// world-space, while the button lies in the view of an enabled camera.
		static void Click(string name) {
			GameObject g = GameObject.Find(name);
			UI.Button b = g?.GetComponent<UI.Button>();
			string why = b == null ? "no active button" : null;
			for(Transform t = g?.transform; why == null && t != null; t = t.parent) {
				Canvas c = t.GetComponent<Canvas>();
				if(c != null && !c.enabled) {
					why = "its canvas is disabled";
				} else if(c != null && c.renderMode == RenderMode.WorldSpace && !Object.FindObjectsOfType<Camera>().Any(k => k.Sees(g.transform.position))) {
					why = "it is outside the view of every camera";
				}
			}
			if(why == null) {
				b.onClick();
			} else {
				Debug.Log("Can't click " + name + ": " + why);
			}
		}

		static void Frame() {
			if(quit) {
				return;
			}
			List<MonoBehaviour> scripts = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach(MonoBehaviour m in scripts.Where(m => !m.started)) {
				if(m.enabled && Alive(m)) {
					m.started = true;
					Call(m, "Start");
				}
			}
			foreach(MonoBehaviour m in scripts) {
				if(m.started && m.enabled && Alive(m)) {
					Call(m, "Update");
				}
			}
			foreach(var r in routines.Where(r => r.Item3 < frame).ToList()) {
				routines.Remove(r);
				if(!r.Item1.gameObject.destroyed) {
					Resume(r.Item1, r.Item2);
				}
			}
			foreach(var i in invokes.Where(i => i.Item3 <= Time.time).ToList()) {
				invokes.Remove(i);
				if(!i.Item1.gameObject.destroyed) {
					Call(i.Item1, i.Item2);
				}
			}
			foreach(GameObject g in doomed) {
				Remove(g);
			}
			doomed.Clear();
			if(pending != null) {
				if(!additive) {
					foreach(GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) {
						Remove(g);
					}
				}
				string scene = pending;
				pending = null;
				scenes[scene]();
			}
			frame++;
			Time.time += Time.deltaTime;
		}

		static bool Alive(MonoBehaviour m) {
			return !m.gameObject.destroyed && m.gameObject.activeInHierarchy;
		}

		static void Remove(GameObject g) {
			g.transform.parent?.children.Remove(g.transform);
			foreach(Transform t in Tree(g.transform)) {
				objects.Remove(t.gameObject);
				t.gameObject.destroyed = true;
			}
		}

		static void Call(MonoBehaviour m, string method) {
			try {
				m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, null);
			} catch(TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
		}

		// Runs a coroutine up to its next yield; it goes on next frame, or when the request that it yields is done.
		internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
			(routine.Current as WWW)?.Wait();
			if(routine.MoveNext()) {
				routines.Add(Tuple.Create(owner, routine, frame));
			}
		}
	}
}

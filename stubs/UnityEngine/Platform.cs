// Stand-in for the Unity engine: time, screen, input, application, resources, player prefs, logging and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine {

	public static class Time {
		public static float time;
		/// <summary>
		/// deltaTime stays fixed at 1/30 s unless assigned, where Unity measures it each frame.
		/// </summary>
		public static float deltaTime = 1 / 30f;
	}

	public static class Screen {
		public const int width = 720, height = 1280;
		public const float dpi = 320;
	}

	public enum KeyCode { S, Escape }

	// Fed by the input script (Host.Do).
	public static class Input {
		internal static bool down, held, up;
		internal static KeyCode? key;
		public static Vector3 mousePosition;

		public static int touchCount { get { return held ? 1 : 0; } }
		/// <summary>
		/// The button argument is ignored, so every button reads the same state, unlike Unity,
		/// which tracks each button apart.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return down; }
		public static bool GetMouseButton(int button) { return held; }
		public static bool GetMouseButtonUp(int button) { return up; }
		public static bool GetKeyDown(KeyCode k) { return key == k; }
	}

	public enum RuntimePlatform { OSXEditor, Android }

	public enum SystemLanguage { English, German }

	public static class Application {
		// The setting UNITY_DATA_PATH, else the src/Assets folder above the running program.
		public static string dataPath { get { return Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Host.assets; } }
		/// <summary>
		/// Always gives Android, where Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("de") ? SystemLanguage.German : SystemLanguage.English; } }
		public static bool isLoadingLevel { get { return Host.pending != null; } }

		public static void LoadLevel(string name) {
			Host.pending = name;
			Host.additive = false;
		}

		public static void LoadLevelAdditive(string name) {
			Host.pending = name;
			Host.additive = true;
		}

		/// <summary>
		/// Only logs the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Open URL " + url); }

		public static void Quit() {
			Debug.Log("Quit");
			Host.quit = true;
		}

		/// <summary>
		/// Writes no file, unlike Unity.
		/// </summary>
		public static void CaptureScreenshot(string file, int superSize) { Debug.Log("No screenshot " + file + ": nothing is drawn"); }
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public class TextAsset : Object {
		public string text;
	}

	public static class Resources {
		// path.xml or path.txt under dataPath/Resources gives its text, an audio file a clip named after it.
		public static Object Load(string path) {
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			switch(Path.GetExtension(file)) {
			case ".xml": case ".txt":
				return new TextAsset { text = File.ReadAllText(file) };
			case ".ogg": case ".wav": case ".mp3":
				// The clip holds only a name and no audio data.
				return new AudioClip { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	// Kept in the file that UNITY_PLAYERPREFS names, else PlayerPrefs.txt in the working folder.
	public static class PlayerPrefs {
		static string file { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; } }

		static Dictionary<string, int> Read() {
			return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(a => a[0], a => int.Parse(a[1])) : new Dictionary<string, int>();
		}

		public static bool HasKey(string key) { return Read().ContainsKey(key); }

		public static int GetInt(string key) { return Read().TryGetValue(key, out int v) ? v : 0; }

		public static void SetInt(string key, int value) {
			Dictionary<string, int> d = Read();
			d[key] = value;
			File.WriteAllLines(file, d.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
	}

	// Posts the form for real. The setting UNITY_WWW_HOST (such as http://127.0.0.1:8321) takes the place of the URL's scheme and host.
	public class WWW {
		System.Threading.Tasks.Task<HttpResponseMessage> request;
		public string text, error;

		public WWW(string url, WWWForm form) {
			string host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
			url = host == null ? url : host.TrimEnd('/') + new Uri(url).PathAndQuery;
			request = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.PostAsync(url, new FormUrlEncodedContent(form.fields));
		}

		// Called when a coroutine that yields this request resumes.
		internal void Wait() {
			try {
				HttpResponseMessage r = request.Result;
				text = r.Content.ReadAsStringAsync().Result;
				error = r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch(Exception e) {
				error = e.GetBaseException().Message;
			}
		}
	}
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Points the game's settings at the test's own files, and plays the game through its scenes and touches.
public static class Play {
	static StringWriter output = new StringWriter();

	// New PlayerPrefs (with the highest level given, if any), the shipped data and an English system.
	public static void Fresh(int maxLevel = 0) {
		Environment.SetEnvironmentVariable("LANG", "C");
		// Clearing this drops any path an earlier NewDataPath set.
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.GetTempFileName());
		File.WriteAllText(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"), maxLevel > 0 ? "dataInit=1\ndataMaxLevels=" + maxLevel + "\ndataSFXOn=1\n" : "");
		Language.Init();
	}

	public static void NewDataPath() {
		string dir = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(dir, "Resources", "Levels"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
	}

	// Starts the game from the loader scene, as the example does, and waits for the menu.
	public static void Start() {
		Scenes.Register();
		Console.SetOut(output = new StringWriter());
		Host.Start("loader");
		Do("wait 3");
	}

	// What the game prints while the commands run.
	public static string Do(params string[] commands) {
		// Only text written after this mark is returned, so earlier commands' output is left out.
		int from = output.GetStringBuilder().Length;
		foreach(string command in commands) {
			Host.Do(command);
		}
		return output.ToString().Substring(from);
	}

	// The pixel where the camera shows a point.
	public static string At(Vector3 p, string camera = "Main Camera") {
		Camera c = GameObject.Find(camera).GetComponent<Camera>();
		Vector3 d = p - c.transform.position;
		// This maps onto a 720 by 1280 screen centred at 360 640. orthographicSize is half the
		// view's height, and times aspect it is half the width, so a point that far right of the
		// camera gives x 720.
		return (int)(360 + d.x / (c.orthographicSize * c.aspect) * 360) + " " + (int)(640 + d.y / c.orthographicSize * 640);
	}

	public static string At(Component c) {
		return At(c.transform.position);
	}

	// Swipes the menu to the level's set and taps its button; the level has started when this returns.
	public static string OpenLevel(int level) {
		// Each set holds 20 levels and sits 6 units further along, so level 21 needs the menu near
		// x 12. Swiping repeats until the menu is within one unit of that.
		for(float x; (x = GameObject.Find("MainMenu").transform.position.x - 6 * ((level - 1) / 20 + 1)) * x > 1;) {
			Do(x < 0 ? "drag 600 640 100 640" : "drag 100 640 600 640", "wait 1");
		}
		return Do("tap " + At(GameObject.Find(level + "").transform.position, "MainMenu"), "wait 3");
	}

	public static Comp Component(string name) {
		return GameObject.Find(name).GetComponent<Comp>();
	}

	public static Connector Plug(string component, int index) {
		return Component(component).GetAllConnectors()[index];
	}

	public static string Wire(Connector from, Connector to) {
		return Do("drag " + At(from) + " " + At(to));
	}

	public static Game Game { get { return UnityEngine.Object.FindObjectsOfType<Game>()[0]; } }

	public static bool Lit(string component) {
		return Component(component).renderer.material == Game.componentMaterialActive;
	}

	public static string Tap(string name) {
		return Do("tap " + At(GameObject.Find(name).transform.position));
	}
}

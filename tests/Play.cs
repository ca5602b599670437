using System;
using System.IO;

// Points the game's settings at the test's own files.
public static class Play {

	// New PlayerPrefs, the shipped data and an English system.
	public static void Fresh() {
		Environment.SetEnvironmentVariable("LANG", "C");
		Language.Init();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.GetTempFileName());
		File.Delete(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"));
	}

	public static void NewDataPath() {
		string dir = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(dir, "Resources", "Levels"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
	}
}

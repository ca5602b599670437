using System;
using System.IO;

// Points the game's settings at the test's own files.
public static class Play {

	public static void NewPrefs() {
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

/*
 * Checks the game's stored data without playing scenes: settings kept in the PlayerPrefs file,
 * shipped levels that survive a save and reload, the level built when a file is missing, a search
 * proving each shipped level solvable, and the choice of language by LANG. Parallel runs are off
 * for the whole assembly because the tests change process environment variables and the static
 * Host state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests {

	[Fact]
	public void WinUnlocksOnlyPastTheHighestLevelAndProgressLastsAcrossStarts() {
		Play.Fresh();
		Settings.Init();
		Assert.Equal(1, Settings.GetMaxLevel());
		// WinLevel is true only for the highest open level. Winning 1 raises the maximum to 2,
		// winning 1 again changes nothing, and winning 2 raises it to 3, which the second Init
		// reads back from the same file.
		Assert.True(Settings.WinLevel(1));
		Assert.False(Settings.WinLevel(1));
		Assert.True(Settings.WinLevel(2));
		Settings.SetSFXOn(false);
		Settings.SetRated(true);
		Settings.Init();
		Assert.Equal(3, Settings.GetMaxLevel());
		Assert.False(Settings.GetSFXOn());
		Assert.True(Settings.GetRated());
	}

	/// <summary>
	/// Builds one fingerprint for each level entry, using only the types of plugs in use, so two
	/// loads can be compared as strings.
	/// </summary>
	static string Current(int count) {
		return string.Join(" ", Enumerable.Range(0, count).Select(i => Levels.GetCurrentComponentIsEmpty(i) + "," + Levels.GetCurrentComponentIsBlank(i) + ","
			+ Levels.GetCurrentComponentIsSwitcher(i) + "," + Levels.GetCurrentSingleAt(i) + "," + Levels.GetCurrentCenteredAt(i) + "," + Levels.GetCurrentComponentRotation(i) + ","
			+ string.Join("", Levels.GetCurrentComponentTypes(i).Take(Levels.GetCurrentInputCountAt(i) + Levels.GetCurrentOutputCountAt(i))) + "/" + Levels.GetCurrentInputCountAt(i)))
			+ " start " + string.Join("", Levels.GetCurrentStartComponentTypes().Take(Levels.GetCurrentStartComponentOutputCount()))
			+ " end " + string.Join("", Levels.GetCurrentEndComponentTypes().Take(Levels.GetCurrentEndComponentInputCount()));
	}

	[Fact]
	public void SavedLevelsLoadBackTheSame() {
		for(int level = 1; level <= 80; level++) {
			Play.Fresh();
			string shipped = Current(Levels.LoadLevel(level));
			// The copy is saved under a fresh, empty data path, so the second load reads the saved
			// file.
			Play.NewDataPath();
			Levels.SaveLevel(level);
			Assert.Equal(shipped, Current(Levels.LoadLevel(level)));
		}
	}

	[Fact]
	public void MissingLevelFileGivesRandomLevelOfTenRows() {
		Play.NewDataPath();
		int count = Levels.LoadLevel(7);
		// With no file under the new data path, a generated level comes back. Counting a single
		// entry as 0.5 and any other as 1, its entries add up to 20.
		Assert.Equal(20f, Enumerable.Range(0, count).Sum(i => Levels.GetCurrentSingleAt(i) ? 0.5f : 1f));
		Assert.Equal(2, Levels.GetCurrentStartComponentOutputCount());
		Assert.Equal(2, Levels.GetCurrentEndComponentInputCount());
	}

	static int[] Count(IEnumerable<int> types) {
		int[] c = new int[3];
		foreach(int t in types) {
			// Sorts types into three bins, counting type 3 with type 2; for example, types 0, 3,
			// 2, 1 give 1, 1, 2.
			c[t == 3 ? 2 : t]++;
		}
		return c;
	}

	static bool Covers(int[] have, int[] need) {
		return have.Zip(need, (h, n) => h >= n).All(b => b);
	}

	// Wires join an output to an input of the same type, one wire a plug; a component whose inputs all
	// carry signal passes it to its outputs; a switcher may be turned. Searches the components that can light.
	static bool Solvable(List<List<int[][]>> components, int[] start, int[] end) {
		// A state is the bitmask of components used so far plus the free signal counted per type
		// bin. Using a component subtracts its input counts and adds its output counts, one wire
		// per plug. The search succeeds once the free counts cover End's inputs: for example,
		// Start outputs 0, 0 give 2, 0, 0, and a component taking 0 and giving 1 turns that into
		// 1, 1, 0.
		var seen = new HashSet<string>();
		var open = new Stack<Tuple<int, int[]>>();
		open.Push(Tuple.Create(0, Count(start)));
		while(open.Count > 0) {
			var s = open.Pop();
			if(!seen.Add(s.Item1 + ":" + string.Join(",", s.Item2))) {
				continue;
			}
			if(Covers(s.Item2, Count(end))) {
				return true;
			}
			for(int c = 0; c < components.Count; c++) {
				foreach(int[][] way in components[c].Where(w => (s.Item1 >> c & 1) == 0 && Covers(s.Item2, Count(w[0])))) {
					open.Push(Tuple.Create(s.Item1 | 1 << c, s.Item2.Select((a, t) => a - Count(way[0])[t] + Count(way[1])[t]).ToArray()));
				}
			}
		}
		return false;
	}

	[Fact]
	public void EveryShippedLevelCanBeSolved() {
		Play.Fresh();
		for(int level = 1; level <= 80; level++) {
			int count = Levels.LoadLevel(level);
			var components = Enumerable.Range(0, count).Where(i => !Levels.GetCurrentComponentIsEmpty(i)).Select(i => {
				int[] t = Levels.GetCurrentComponentTypes(i);
				int ins = Levels.GetCurrentInputCountAt(i), outs = Levels.GetCurrentOutputCountAt(i);
				var ways = new List<int[][]> { new[] { t.Take(ins).ToArray(), t.Skip(ins).Take(outs).ToArray() } };
				if(Levels.GetCurrentComponentIsSwitcher(i)) {
					ways.Add(new[] { ways[0][1], ways[0][0] });
				}
				return ways;
			}).ToList();
			// Components are marked as bits of an int, so each level must have fewer than 32
			// entries.
			Assert.True(count < 32, "level " + level);
			Assert.True(Solvable(components, Levels.GetCurrentStartComponentTypes().Take(Levels.GetCurrentStartComponentOutputCount()).ToArray(),
				Levels.GetCurrentEndComponentTypes().Take(Levels.GetCurrentEndComponentInputCount()).ToArray()), "level " + level);
		}
	}

	[Theory]
	[InlineData("de_DE.UTF-8", "german", "Später")]
	[InlineData("en_US.UTF-8", "english", "Later")]
	public void LanguageFileFollowsTheSystemLanguage(string lang, string file, string lastText) {
		Play.Fresh();
		Environment.SetEnvironmentVariable("LANG", lang);
		Language.Init();
		Assert.Equal(file, Language.GetLanguage());
		Assert.Equal(lastText, Language.GetText(36));
		Assert.All(Enumerable.Range(0, 37), i => Assert.False(string.IsNullOrEmpty(Language.GetText(i))));
		// Resets LANG to C and reloads the language, so later tests see English.
		Play.Fresh();
	}
}

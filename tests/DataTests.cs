using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTests {

	[Fact]
	public void WinUnlocksOnlyPastTheHighestLevelAndProgressLastsAcrossStarts() {
		Play.NewPrefs();
		Settings.Init();
		Assert.Equal(1, Settings.GetMaxLevel());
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

	static string Current(int count) {
		return string.Join(" ", Enumerable.Range(0, count).Select(i => Levels.GetCurrentComponentIsEmpty(i) + "," + Levels.GetCurrentComponentIsBlank(i) + ","
			+ Levels.GetCurrentComponentIsSwitcher(i) + "," + Levels.GetCurrentSingleAt(i) + "," + Levels.GetCurrentComponentRotation(i) + ","
			+ string.Join("", Levels.GetCurrentComponentTypes(i).Take(Levels.GetCurrentInputCountAt(i) + Levels.GetCurrentOutputCountAt(i))) + "/" + Levels.GetCurrentInputCountAt(i)))
			+ " start " + string.Join("", Levels.GetCurrentStartComponentTypes().Take(Levels.GetCurrentStartComponentOutputCount()))
			+ " end " + string.Join("", Levels.GetCurrentEndComponentTypes().Take(Levels.GetCurrentEndComponentInputCount()));
	}

	[Theory]
	[InlineData(45)]
	[InlineData(50)]
	[InlineData(61)]
	public void SavedLevelLoadsBackTheSame(int level) {
		Play.NewPrefs();
		string shipped = Current(Levels.LoadLevel(level));
		Play.NewDataPath();
		Levels.SaveLevel(level);
		Assert.Equal(shipped, Current(Levels.LoadLevel(level)));
	}

	[Fact]
	public void MissingLevelFileGivesRandomLevelOfTenRows() {
		Play.NewDataPath();
		int count = Levels.LoadLevel(7);
		Assert.Equal(20f, Enumerable.Range(0, count).Sum(i => Levels.GetCurrentSingleAt(i) ? 0.5f : 1f));
		Assert.Equal(2, Levels.GetCurrentStartComponentOutputCount());
		Assert.Equal(2, Levels.GetCurrentEndComponentInputCount());
	}
}

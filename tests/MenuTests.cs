/*
 * Plays the loader and the menu: when the logo shows, which level buttons respond, swipes between
 * menu screens, the sound switch, the links and the Escape key. Each test starts from fresh prefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start and the menu, played through the example's scenes.
public class MenuTests {

	[Fact]
	public void StartShowsTheLogoThenEnablesTheMenuAfterTwoSeconds() {
		Play.Fresh();
		Scenes.Register();
		// Drives Host directly to check the first seconds. A swipe one second in, before the menu
		// is enabled, leaves the menu at x 0 and the logo still shown. One second later the logo
		// is gone and the loading canvas is off.
		Host.Start("loader");
		Host.Do("wait 1");
		Host.Do("drag 600 640 100 640");
		Host.Do("wait 0.5");
		Assert.NotNull(GameObject.Find("Logo"));
		Assert.Equal(0, GameObject.Find("MainMenu").transform.position.x);
		Assert.Contains("loadingCanvasText: Loading...", Play.Do("wait 1"));
		Assert.Null(GameObject.Find("Logo"));
		Assert.False(GameObject.Find("LoadingCanvas").GetComponent<Canvas>().enabled);
	}

	[Fact]
	public void GridOpensLevelsUpToTheHighestAndSwipesSnapToScreens() {
		Play.Fresh(3);
		Play.Start();
		// Only levels 1 to 3 get a collider, so tapping level 4's button reads no level.
		Assert.All(Enumerable.Range(1, 80), i => Assert.Equal(i <= 3, GameObject.Find(i + "").GetComponent<BoxCollider>() != null));
		Play.Do("drag 600 640 300 640", "wait 1");
		// A left swipe moves the menu to x 6, the first set's screen in OpenLevel's 6n layout.
		Assert.Equal(6, GameObject.Find("MainMenu").transform.position.x, 2);
		Assert.DoesNotContain("Reading", Play.Do("tap " + Play.At(GameObject.Find("4").transform.position, "MainMenu"), "wait 3"));
	}

	[Fact]
	public void TappedLevelStartsBesideTheMenu() {
		Play.Fresh();
		Play.Start();
		string output = Play.OpenLevel(1);
		Assert.Contains("Reading Levels/level1", output);
		Assert.NotNull(GameObject.Find("MainMenu"));
		Assert.Equal(1, Play.Component("Component_0").GetAllConnectors().Length / 2);
		Assert.False(GameObject.Find("LoadingCanvas").GetComponent<Canvas>().enabled);
		Assert.Same(Play.Game.styleBackgroundMaterial[0], Play.Game.backgroundRenderer.material);
		Assert.Equal("LEVEL 1", GameObject.Find("LevelNumber").GetComponent<TextMesh>().text);
		Assert.True(GameObject.Find("DragHelp").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void LoudspeakerTurnsTheSoundOffForGood() {
		Play.Fresh();
		Play.Start();
		Play.Do("tap 648 1184");
		// A drag that ends on the speaker must not switch the sound back on, and the off state is
		// written to the prefs file.
		Play.Do("drag 648 900 648 1184");
		Assert.False(Settings.GetSFXOn());
		Assert.Contains("dataSFXOn=0", File.ReadAllText(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")));
		string played = Play.OpenLevel(1) + Play.Wire(Play.Plug("Start", 0), Play.Plug("Component_0", 0));
		Assert.DoesNotContain("Audio plays plugIn", played);
		Assert.DoesNotContain("Audio plays levelStart", played);
	}

	[Fact]
	public void InfoScreensOpenTheLinks() {
		Play.Fresh();
		Play.Start();
		Assert.Contains("Open URL http://www.studio.example", Play.Do("drag 100 640 600 640", "wait 1", "click WebpageButton"));
		Assert.Contains("Open URL http://www.designer.example", Play.Do("drag 100 640 600 640", "wait 1", "click DesignerButton"));
	}

	[Fact]
	public void ContestScreenCannotBeReachedAfterTheContestDate() {
		Play.Fresh(81);
		Play.Start();
		// Three right swipes reach menu x -12. Host.Click refuses ContestButton there, and its
		// arrow is hidden.
		string output = Play.Do("drag 100 640 600 640", "wait 1", "drag 100 640 600 640", "wait 1", "drag 100 640 600 640", "wait 1", "click ContestButton");
		Assert.Equal(-12, GameObject.Find("MainMenu").transform.position.x, 2);
		Assert.Contains("Can't click ContestButton", output);
		Assert.False(GameObject.Find("ContestArrow").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void EscapeLeavesTheLevelThenQuits() {
		Play.Fresh();
		Play.Start();
		Play.OpenLevel(1);
		Play.Do("key Escape", "wait 3");
		Assert.Null(GameObject.Find("Main Camera"));
		// The first Escape leaves the level for the menu, and the second quits the game.
		Assert.Contains("Quit", Play.Do("key Escape"));
	}

	[Fact]
	public void ProgressAndSoundLastAcrossStarts() {
		Play.Fresh();
		Play.Start();
		Play.Do("tap 648 1184");
		Play.OpenLevel(1);
		Play.Wire(Play.Plug("Start", 0), Play.Plug("Component_0", 0));
		Play.Wire(Play.Plug("Component_0", 1), Play.Plug("End", 0));
		Play.Do("wait 4");
		// Play.Start rebuilds the scenes but keeps the same prefs file, so the won level and the
		// sound setting must come back.
		Play.Start();
		Assert.NotNull(GameObject.Find("2").GetComponent<BoxCollider>());
		Assert.Null(GameObject.Find("3").GetComponent<BoxCollider>());
		Assert.DoesNotContain("Audio plays levelStart", Play.OpenLevel(2));
	}
}

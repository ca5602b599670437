/*
 * Plays single levels through the scenes. Each test opens a level from prefs in which that level
 * is the highest, drags between the screen positions of plugs, and checks connector links,
 * component materials and the lines the game prints.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a level: wires, signal, switchers, scrolling, winning, dialogs and sound, through the example's scenes.
public class LevelTests {

	static Connector P(string component, int index) {
		return Play.Plug(component, index);
	}

	/// <summary>
	/// Fresh(level) makes the level the highest open one, so its menu button accepts the tap.
	/// </summary>
	static void Open(int level) {
		Play.Fresh(level);
		Play.Start();
		Play.OpenLevel(level);
	}

	[Fact]
	public void WireIsSavedOnAHighlightedFittingPlugAndGoesWhenDroppedElsewhere() {
		Open(4);
		Connector target = P("Component_1", 0);
		// The drop lands 0.45 units right of the plug, not on it. The output must still show the
		// line naming Component_1 with True, and the wire must join Start.
		Assert.Contains("Component_1     True", Play.Do("drag " + Play.At(P("Start", 0)) + " " + Play.At(target.transform.position + new Vector3(0.45f, 0, 0))));
		Assert.Same(P("Start", 0), target.otherConnector);
		Assert.False(target.isFree || P("Start", 0).isFree);
		Assert.Same(target.pluggedMaterial, target.renderer.material);
		// Pixel 360 640 is the camera centre in Play.At and has no plug on it, so this dragged
		// wire is dropped.
		Play.Do("drag " + Play.At(P("Component_0", 1)) + " 360 640");
		Assert.True(P("Component_0", 1).isFree);
	}

	[Fact]
	public void NoWireBetweenTwoInputsTwoTypesOnOneComponentOrOntoAPluggedPlug() {
		Open(4);
		// Only the fourth drag may join. Each of the others breaks a rule from the test's name,
		// and the last one aims at the plug the fourth just took.
		Play.Wire(P("Component_0", 0), P("Component_1", 0));
		Play.Wire(P("Start", 0), P("Component_2", 0));
		Play.Wire(P("Component_1", 1), P("Component_1", 0));
		Play.Wire(P("Start", 0), P("Component_0", 0));
		Play.Wire(P("Component_1", 1), P("Component_0", 0));
		Assert.True(P("Component_1", 0).isFree && P("Component_1", 1).isFree && P("Component_2", 0).isFree);
		Assert.Same(P("Start", 0), P("Component_0", 0).otherConnector);
	}

	[Fact]
	public void SignalLightsComponentsAndBlanksOfTheirRowAndUnpluggingDarkensWhatFollows() {
		Open(25);
		Play.Wire(P("Start", 0), P("Component_0", 0));
		Play.Wire(P("Component_0", 1), P("Component_2", 0));
		Assert.True(Play.Lit("Component_0") && Play.Lit("Component_2"));
		Assert.Same(Play.Game.componentMaterialBlankActive, Play.Component("Component_3").renderer.material);
		Play.Do("drag " + Play.At(P("Component_0", 0)) + " 360 640");
		Assert.False(Play.Lit("Component_0") || Play.Lit("Component_2"));
		Assert.Same(Play.Game.componentMaterialBlank, Play.Component("Component_3").renderer.material);
	}

	[Fact]
	public void LevelWhoseRowsEndPastEntry31IsBuiltWhole() {
		Play.Fresh();
		Play.NewDataPath();
		// Writes a level 1 of 36 single entries, so entries run past index 31. Opening it must log
		// no exception and still build End with both of its inputs.
		System.IO.File.WriteAllText(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") + "/Resources/Levels/level1.xml", "<level><start><out>0</out><out>0</out></start>" + string.Concat(Enumerable.Repeat("<component single=\"True\"><in>2</in><out>3</out></component>", 36)) + "<end><in>1</in><in>1</in></end></level>");
		Play.Start();
		Assert.DoesNotContain("Exception", Play.OpenLevel(1));
		Assert.Equal(2, Play.Component("End").GetAllConnectors().Length);
	}

	[Fact]
	public void RowsOfTheNextLevelStartDark() {
		Open(21);
		Play.Wire(P("Start", 0), P("Component_0", 1));
		Play.Wire(P("Start", 1), P("Component_0", 0));
		Play.Wire(P("Component_0", 3), P("Component_1", 0));
		Play.Wire(P("Component_0", 2), P("Component_2", 0));
		Play.Wire(P("Component_1", 1), P("End", 0));
		// Wins level 21, and after the win plays out the right button loads level 22. On that
		// level the blank must follow only the signal wired there.
		Assert.Contains("Reading Levels/level22", Play.Wire(P("Component_2", 1), P("End", 1)) + Play.Do("wait 5", "click RightButton"));
		Play.Wire(P("Start", 0), P("Component_0", 0));
		Assert.Same(Play.Game.componentMaterialBlankActive, Play.Component("Component_1").renderer.material);
		Play.Do("drag " + Play.At(P("Component_0", 0)) + " 360 640");
		Assert.Same(Play.Game.componentMaterialBlank, Play.Component("Component_1").renderer.material);
	}

	[Fact]
	public void ComponentWithTwoInputsLightsOnlyWhenBothCarrySignal() {
		Open(14);
		Play.Wire(P("Start", 0), P("Component_0", 0));
		Assert.False(Play.Lit("Component_0"));
		Play.Wire(P("Start", 1), P("Component_0", 1));
		Assert.True(Play.Lit("Component_0"));
	}

	[Fact]
	public void PluggedWireComesOffAndIsSavedOnAnotherPlug() {
		Open(4);
		Play.Wire(P("Start", 0), P("Component_1", 0));
		// Starting a drag on a plugged input moves that wire's end: Component_1 becomes free and
		// dark, and Component_0 takes Start and lights.
		Play.Wire(P("Component_1", 0), P("Component_0", 0));
		Assert.True(P("Component_1", 0).isFree);
		Assert.False(Play.Lit("Component_1"));
		Assert.Same(P("Start", 0), P("Component_0", 0).otherConnector);
		Assert.True(Play.Lit("Component_0"));
	}

	[Fact]
	public void SwitcherSwapsItsTypesAndUnplugsItsWires() {
		Open(61);
		Connector input = P("Component_0", 0);
		string switcher = "tap " + Play.At(Play.Component("Component_0").transform.GetChild(0));
		Play.Wire(P("Start", 0), input);
		// Before the switch, Start's output does not fit this input, so the wire is refused.
		Assert.True(input.isFree);
		Assert.Contains("Audio plays switch", Play.Do(switcher));
		Assert.NotEqual(10, GameObject.Find("SwitchArrows").transform.position.x);
		Assert.Equal(1, input.type);
		Assert.Equal(2, P("Component_0", 1).type);
		Play.Wire(P("Start", 0), input);
		Assert.True(Play.Lit("Component_0"));
		Play.Do(switcher);
		Assert.True(input.isFree && P("Start", 0).isFree);
		Assert.False(Play.Lit("Component_0"));
		// A second tap swaps the types back and unplugs both ends of the wire that was in place.
		Assert.Equal(2, input.type);
	}

	[Fact]
	public void SwitcherHandsBackTheLinesOfTheWiresItUnplugs() {
		Open(61);
		string switcher = "tap " + Play.At(Play.Component("Component_0").transform.GetChild(0));
		Play.Do(switcher, "tap " + Play.At(Play.Component("Component_2").transform.GetChild(0)));
		Play.Wire(P("Start", 0), P("Component_0", 0));
		// Each round turns the switcher there and back, which unplugs the wire, then plugs it
		// again. That makes 31 pluggings before a second wire is laid, and the second wire must
		// still get a line index of its own.
		for(int round = 0; round < 30; round++) {
			Play.Do(switcher, switcher);
			Play.Wire(P("Start", 0), P("Component_0", 0));
		}
		Play.Wire(P("Component_0", 1), P("Component_2", 0));
		Assert.False(P("Start", 0).isFree || P("Component_0", 1).isFree);
		Assert.NotEqual(P("Start", 0).wire.GetIndex(), P("Component_0", 1).wire.GetIndex());
	}

	[Fact]
	public void DragOnEmptySpaceScrollsWithinTheLevelAndSnaps() {
		Open(61);
		Transform camera = GameObject.Find("Main Camera").transform;
		// Pixel y grows upward, so dragging from 300 to 1000 pushes the view down. The second
		// identical drag leaves the camera at the same height, which is the level's lower stop,
		// and the reverse drag snaps it to -2.175.
		Play.Do("drag 360 300 360 1000", "wait 1");
		Assert.Equal(-4.275f, camera.position.y, 3);
		Play.Do("drag 360 300 360 1000", "wait 1");
		Assert.Equal(-4.275f, camera.position.y, 3);
		Play.Do("drag 360 1000 360 300", "wait 1");
		Assert.Equal(-2.175f, camera.position.y, 3);
	}

	/// <summary>
	/// Lays two chains, Start through 1 and 3 to End and Start through 0 and 4 to End, then waits
	/// five seconds for the win to play out.
	/// </summary>
	static string Win20() {
		Play.Wire(P("Start", 0), P("Component_1", 0));
		Play.Wire(P("Component_1", 1), P("Component_3", 0));
		Play.Wire(P("Component_3", 1), P("End", 0));
		Play.Wire(P("Start", 1), P("Component_0", 0));
		Play.Wire(P("Component_0", 1), P("Component_4", 0));
		return Play.Wire(P("Component_4", 1), P("End", 1)) + Play.Do("wait 5");
	}

	[Fact]
	public void FirstWinOfLevel20GoesToTheSecondSetALaterWinStartsLevel21() {
		Open(20);
		Assert.Contains("All end connectors plugged in.", Win20());
		Assert.Equal(21, Settings.GetMaxLevel());
		Assert.Null(GameObject.Find("Main Camera"));
		// OpenLevel places set n at menu x 6n; level 21 gives 6 * ((21 - 1) / 20 + 1) = 12, so the
		// menu now shows the second set.
		Assert.Equal(12, GameObject.Find("MainMenu").transform.position.x, 2);
		// Level 20 is no longer the highest, so winning it again goes straight to level 21 and
		// plays that set's music.
		Play.OpenLevel(20);
		string output = Win20();
		Assert.Contains("Reading Levels/level21", output);
		Assert.Contains("Audio plays music2", output);
	}

	[Fact]
	public void StopButtonAsksBeforeLeavingTheLevel() {
		Open(4);
		Assert.Contains("DialogText: Leave the level?\nLeftButtonText: Yes\nRightButtonText: No", Play.Tap("StopButton"));
		Play.Do("click RightButton");
		Assert.Null(GameObject.Find("DialogCanvas"));
		Play.Tap("StopButton");
		Play.Do("click LeftButton", "wait 3");
		Assert.Null(GameObject.Find("Main Camera"));
	}

	[Fact]
	public void RevertButtonUnplugsEveryWireAndDarkensEveryComponent() {
		Open(25);
		Play.Wire(P("Start", 0), P("Component_0", 0));
		Play.Wire(P("Component_0", 1), P("Component_2", 0));
		Assert.Contains("DialogText: Restart the level?\nLeftButtonText: Yes\nRightButtonText: No", Play.Tap("RevertButton"));
		Play.Do("click LeftButton");
		Assert.All(UnityEngine.Object.FindObjectsOfType<Connector>(), c => Assert.True(c.isFree));
		Assert.False(Play.Lit("Component_0") || Play.Lit("Component_2"));
		Assert.Same(Play.Game.componentMaterialBlank, Play.Component("Component_3").renderer.material);
	}

	[Fact]
	public void RateDialogShowsOnLevel22UntilRated() {
		Play.Fresh(22);
		Play.Start();
		Assert.Contains("DialogText: Do you like the game? Rate it!\nLeftButtonText: Rate now\nRightButtonText: Later", Play.OpenLevel(22));
		Play.Do("click RightButton", "key Escape", "wait 3");
		// Later leaves the rating unset, so the dialog comes back. Rate now opens the store page,
		// and after that a third opening shows no dialog.
		Assert.Contains("Open URL market://details?id=com.talnotia.aux", Play.OpenLevel(22) + Play.Do("click LeftButton"));
		Play.Do("key Escape", "wait 3");
		Assert.DoesNotContain("DialogText", Play.OpenLevel(22));
	}

	[Fact]
	public void LevelPlaysItsSetsMusicAndAnEffectForEachAction() {
		Play.Fresh();
		Play.Start();
		string output = Play.OpenLevel(1) + Play.Wire(P("Start", 0), P("Component_0", 0)) + Play.Wire(P("Component_0", 1), P("End", 0)) + Play.Do("wait 4");
		foreach(string sound in new[] { "select", "levelStart", "music1", "plugIn", "snap", "plugIn2", "startAmp", "ampExplosion" }) {
			// The trailing newline stops plugIn from matching inside plugIn2.
			Assert.Contains("Audio plays " + sound + "\n", output);
		}
	}
}

/*
 * Each test builds a host lazily through Run, feeds it semicolon-separated commands and asserts on
 * substrings of the returned screen line or on PlayerPrefs values. Restart swaps in a new Host
 * while the prefs file stays, which is how persistence across runs is checked. Assigning host
 * directly before Run lets a test change manager or dummy fields ahead of the first frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the scripts through the example host, as a user would. The engine's state is static, so the
/// tests stay in this one class and run one at a time, each from cleared PlayerPrefs.
/// </summary>
public class JobTests
{
	Host host;

	public JobTests()
	{
		// xUnit makes a new instance for each test, so this runs before every test; with the file
		// gone, GetInt yields 0 for every key.
		PlayerPrefs.DeleteAll();
	}

	/// <summary>Runs the commands, separated by ';', and returns the last screen line.</summary>
	string Run(string commands)
	{
		// Kept across calls, so several Run calls in one test continue the same scene.
		host ??= new Host();
		// ToList runs every command in order before Last picks the final line; the screen lines of
		// earlier commands are dropped.
		return commands.Split(';').Select(host.Run).ToList().Last();
	}

	string Restart(string commands)
	{
		host = new Host();
		return Run(commands);
	}

	[Fact]
	public void CrankCountsClockwiseUpAndCounterClockwiseDown()
	{
		// With the stub camera, size 5 over 800 pixels is 0.0125 units a pixel, so 240,600 is 2.5
		// units above the centre, 340,500 is 1.25 right and 1.25 up, and 400,380 lies right of it:
		// a clockwise turn.
		string held = Run("down 240 600;move 340 500;move 400 380");
		Assert.StartsWith("number=3 ", held);
		Assert.Contains("delta=+3 ", held);
		Assert.Contains("handle", held);
		Assert.EndsWith("sounds=bip", held);
		string lifted = Run("up");
		Assert.Contains("delta=+3 ", lifted);
		Assert.EndsWith(" sounds=up", lifted);
		// wait 0 runs a single frame; the pattern needs red and blue at 00 and a nonzero green,
		// while the one below needs only red nonzero.
		Assert.Matches("bg=#00[1-9A-F].00 ", Run("wait 0"));
		Assert.Equal(3, PlayerPrefs.GetInt("Number0"));
		lifted = Run("down 400 380;move 340 500;move 240 600;up");
		Assert.StartsWith("number=0 ", lifted);
		Assert.EndsWith(" sounds=down", lifted);
		Assert.Matches("bg=#[1-9A-F].0000 ", Run("wait 0"));
	}

	[Fact]
	public void CrankIsTenTimesFasterWithTwoFingersAndItsAnchorFollowsOutsideCenterMode()
	{
		Assert.StartsWith("number=13 ", Run("down 240 600;fingers 2;move 340 500"));
		host = new Host();
		// Set before the first Run, so the first frame's Start already sees centerMode false.
		host.manager.centerMode = false;
		Run("down 240 400;move 340 400");
		Assert.Equal(292, host.manager.downPosition.x);
	}

	[Fact]
	public void SwipesStepAndShiftDigits()
	{
		Assert.StartsWith("number=1 ", Run("down 240 600;up"));
		Assert.StartsWith("number=10 ", Run("down 40 400;up"));
		Assert.StartsWith("number=1 ", Run("down 440 400;up"));
		Assert.StartsWith("number=0 ", Run("down 240 200;up"));
	}

	[Fact]
	public void SlowFlickIsNoSwipeAndLeftSwipeStopsAtTheLimit()
	{
		// Written before Run creates the host, so the scripts read this value when they start.
		PlayerPrefs.SetInt("Number0", 100000000);
		Assert.StartsWith("number=100000000 ", Run("down 240 600;wait 1;up"));
		Assert.StartsWith("number=100000000 ", Run("down 40 400;up"));
	}

	[Fact]
	public void DoubleTapClearsTheActiveCounter()
	{
		PlayerPrefs.SetInt("Number0", 25);
		string line = Run("tap 0;tap 0");
		Assert.StartsWith("number=0 ", line);
		Assert.Contains("delta=-25 ", line);
		Assert.EndsWith("sounds=down", line);
	}

	[Fact]
	public void SlowSecondTapAndTapOnAFadedNumberDoNothing()
	{
		PlayerPrefs.SetInt("Number0", 25);
		// wait 0.5 puts 30 frames between the two taps.
		Assert.StartsWith("number=25 ", Run("tap 0;wait 0.5;tap 0"));
		Assert.StartsWith("number=25 ", Run("wait 1.1;tap 0;tap 0"));
	}

	[Fact]
	public void FreeBuildStaysOnCounterZeroWithTheUpgradeText()
	{
		PlayerPrefs.SetInt("Number3", 7);
		string line = Run("tap 3");
		Assert.StartsWith("number=0 ", line);
		Assert.Contains("upgrade", line);
		Assert.Equal(0, PlayerPrefs.GetInt("Active"));
	}

	[Fact]
	public void PaidBuildSwitchesCountersAndARestartComesBackOnIt()
	{
		PlayerPrefs.SetInt("Number3", 7);
		host = new Host();
		// Set before the first frame, so Start already runs with it.
		host.dummy.pro = true;
		Assert.StartsWith("number=7 ", Run("tap 3"));
		Assert.Equal(host.manager.trackedNumbers[3].color, host.manager.numberText.color);
		Assert.Equal(3, PlayerPrefs.GetInt("Active"));
		// Restart keeps the prefs, so the saved Active value brings counter 3 back.
		Assert.StartsWith("number=7 ", Restart("wait 0"));
	}

	[Fact]
	public void DieRollsThroughFacesAndACrankClearsIt()
	{
		PlayerPrefs.SetInt("Number0", 6);
		Assert.Matches(" delta=[1-6] ", Run("shake"));
		Assert.Matches(@" delta=\[[1-6]\] ", Run("wait 3"));
		Assert.Matches(" delta=[1-6] ", Run("key R"));
		Assert.Contains(" delta=+1 ", Run("down 240 600;move 340 500"));
	}

	[Fact]
	public void NoDieForOneOrWithAFingerDown()
	{
		PlayerPrefs.SetInt("Number0", 1);
		Assert.Contains(" delta= ", Run("shake"));
		PlayerPrefs.SetInt("Number0", 6);
		// 240,400 is the screen's centre; the finger stays down while R is pressed in the same
		// frame.
		Assert.Contains(" delta= ", Restart("down 240 400;key R"));
	}

	[Fact]
	public void HoldSavesAndDoubleTapLoads()
	{
		PlayerPrefs.SetInt("Number0", 7);
		Run("press;wait 1.6;release");
		Assert.Equal(7, PlayerPrefs.GetInt("Saved0"));
		Assert.StartsWith("number=8 ", Run("down 240 600;up"));
		Assert.StartsWith("number=7 ", Run("press;release;press;release"));
		Assert.Equal(7, PlayerPrefs.GetInt("Number0"));
	}

	[Fact]
	public void EarlyReleaseSavesNothingAndAHoldSavesOnce()
	{
		PlayerPrefs.SetInt("Number0", 7);
		Run("press;wait 1;release");
		Assert.Equal(0, PlayerPrefs.GetInt("Saved0"));
		Run("wait 1;press");
		Assert.EndsWith(" sounds=up", Run("wait 4"));
	}

	[Fact]
	public void MuteStopsSoundsAcrossARestart()
	{
		Assert.Contains("icons=mutedTex,", Run("menu;mute"));
		Assert.EndsWith(" sounds=", Run("down 240 600;up"));
		string line = Restart("down 240 600;up");
		Assert.Contains("icons=mutedTex,", line);
		Assert.EndsWith(" sounds=", line);
		Assert.EndsWith(" sounds=up", Run("menu;mute;down 240 600;up"));
	}

	[Fact]
	public void KeepAwakeLastsAcrossARestart()
	{
		Assert.Contains("awakeTex sleep=never ", Run("menu;awake"));
		Assert.Contains("awakeTex sleep=never ", Restart("wait 0"));
	}

	[Fact]
	public void MenuButtonShowsAndHidesItsSiblings()
	{
		string open = Run("menu");
		Assert.Contains("shown=help,menu ", open);
		Assert.Contains("buttons=0.50,0.50 ", open);
		Assert.Contains("shown=help icons", Run("menu"));
	}

	[Fact]
	public void StartComesBackWhereItWasLeftAndHelpHidesAtTheFirstStep()
	{
		Assert.Contains("shown=help ", Run("wait 0"));
		Assert.Contains("shown=handle ", Run("down 240 600;move 340 500"));
		Run("up");
		Assert.StartsWith("number=1 ", Restart("wait 0"));
		Assert.Contains("shown= ", Run("wait 0"));
	}

	[Fact]
	public void HelpShowsOnlyWhenAllCountersAreZero()
	{
		PlayerPrefs.SetInt("Number5", 2);
		Assert.Contains("shown= ", Run("wait 0"));
	}

	[Fact]
	public void IdleDisplayFadesAndATapWakesIt()
	{
		string idle = Run("down 240 600;up;wait 1.1");
		Assert.Contains("minis=1* 0* ", idle);
		Assert.Contains("buttons=0.00,0.00 ", idle);
		string woken = Run("down 240 400;up");
		Assert.Contains("minis=1 0 ", woken);
		Assert.Contains("buttons=0.30,0.30 ", woken);
		Assert.Contains(" 0.00 minis", Run("wait 5"));
		Assert.Contains(" delta=(+1) ", Run("down 240 400;up"));
	}

	[Fact]
	public void EscapeQuits()
	{
		Run("key Escape");
		// Host's constructor clears quitRequested, so here it can only have been set during this
		// test's commands.
		Assert.True(Application.quitRequested);
	}
}

// Races from Start! in the menu to the result and back: custom race, driving, time trial, challenge, pause.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Until, the menu walks and Player are internal so that the editor tests can use them through
/// using static.
/// </summary>
public class RaceTests
{
	/// <summary>
	/// Looked up on every use, so it always gives the current run's kart.
	/// </summary>
	internal static Car Player => GameObject.Find("Kart").GetComponent<Car>();
	/// <summary>
	/// Only cars with isRacing count, so OpCar objects left out of this race do not change the
	/// count.
	/// </summary>
	static Car[] Opponents => Engine.sceneObjects.Where(o => o.name == "OpCar").Select(o => o.GetComponent<Car>()).Where(c => c.isRacing).ToArray();

	// Runs frames until done, at most the given number; gives the screen then.
	internal static string Until(Func<bool> done, int frames = 6000)
	{
		// done is checked before each batch of five frames, so up to four frames past the moment
		// may run; it fails once frames frames have gone by.
		for (int waited = 0; !done(); waited += 5)
		{
			Assert.True(waited < frames, "not done after " + frames + " frames");
			Play.Run("wait 5");
		}
		return Play.Run("screen");
	}

	/// <summary>
	/// S, S, Return opens the options from the main menu, ArrowR3 turns guided steer on and
	/// MenuText6 goes back.
	/// </summary>
	internal static void GuidedSteerOn() => Play.Run("press S", "press S", "press Return", "click ArrowR3", "wait 4", "click MenuText6", "wait 4");

	internal static void CustomRace(int opponents, int laps)
	{
		// Each A lowers a count from its default of 5 by one, so 2 opponents take three presses; a
		// count above 5 gets none and stays 5. The last S and Return press Start!.
		Play.Run("press Return", "press S", "press Return", "press S", "press S");
		for (int i = opponents; i < 5; i++)
			Play.Run("press A");
		Play.Run("press S");
		for (int i = laps; i < 5; i++)
			Play.Run("press A");
		Play.Run("press S", "press Return");
	}

	/// <summary>
	/// Four A presses on the laps row lower the laps from the default of 5.
	/// </summary>
	internal static void TimeTrial() => Play.Run("press Return", "press S", "press S", "press Return", "press S", "press S",
		"press A", "press A", "press A", "press A", "press S", "press Return");

	static void Challenge() => Play.Run("press Return", "press Return", "press Return", "press Return", "press S", "press Return");

	/// <summary>
	/// The race counts as started once the transition is ready and the kart has left its grid
	/// place.
	/// </summary>
	internal static void Started() => Until(() => MainMenu.transitionState == TransitionAnimState.readyToRace && !Player.onGrid);

	// Each tire stands upright on the kart, turned about its axle by the kart's forward angle alone.
	static void TiresTurnedByTheForwardAngle()
	{
		// tireForwardAngle is private, so it is read by reflection.
		float forward = (float)typeof(Car).GetField("tireForwardAngle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player);
		Quaternion expected = Quaternion.Euler(90, Player.transform.eulerAngles.y, Player.transform.eulerAngles.z) * Quaternion.Euler(Vector3.down * forward * Car.tireSpeed);
		foreach (Transform tire in Player.tires)
		{
			Quaternion q = tire.rotation;
			// q and −q are the same rotation, so the absolute dot product is compared with 1 to
			// three places.
			Assert.Equal(1, Math.Abs(q.x * expected.x + q.y * expected.y + q.z * expected.z + q.w * expected.w), 3);
		}
	}

	[Fact]
	public void CustomRaceFromGarageToResultAndAgain()
	{
		Play.ToMenu();
		// Seeding Random makes the opponents' run repeat the same way each time.
		UnityEngine.Random.seed = 1;
		GuidedSteerOn();
		CustomRace(2, 1);
		Transform door = GameObject.Find("GarageDoor").transform;
		Play.Run("wait 10");
		// Ten frames in, the garage door is partway up and playing its sound.
		Assert.InRange(door.position.y, 1, 79);
		Assert.True(door.GetComponent<AudioSource>().isPlaying);
		Until(() => MainMenu.transitionState == TransitionAnimState.doorOpened);
		float inGarage = Player.carZ;
		Play.Run("wait 10");
		float z = Player.carZ;
		Play.Run("wait 1");
		Assert.True(Player.carZ < inGarage && Player.getSpeed() > 0 && Player.getAngle() == 270);
		// One frame moves the kart toward negative z by speed × deltaTime × DELTA_T_MULTIPLIER.
		Assert.Equal(z - Player.getSpeed() * Time.deltaTime * Race.DELTA_T_MULTIPLIER, Player.carZ, 0.001f);
		TiresTurnedByTheForwardAngle();
		Until(() => MainMenu.transitionState == TransitionAnimState.gridAnimation);
		Play.Run("wait 3");
		TiresTurnedByTheForwardAngle();
		Until(() => MainMenu.transitionState == TransitionAnimState.readyToRace);
		// At readyToRace the kart stands on the grid at x 26×32+16.5, z −(52×32+16).
		Assert.Equal(26 * 32 + 16.5f, Player.carX);
		Assert.Equal(-52 * 32 - 16, Player.carZ);
		Assert.Equal(2, Opponents.Length);
		string screen = Until(() => !Player.onGrid);
		// The first upper-right line is lap 1 of 1 and the second the place out of 3 cars, the
		// kart and two opponents; once racing, the place may be 1 to 3.
		Assert.Contains("UpperRight: 1/1\nUpperRight: 3/3\n", screen);
		screen = Play.Run("wait 200");
		Assert.Matches("UpperLeft: 0'[5-9]\"[0-9]\nUpperLeft: 0'0\"0\n", screen);
		Assert.Matches("UpperRight: 1/1\nUpperRight: [1-3]/3\n", screen);

		// The race ends when every car is past lap 1. Return goes back to the menu, and the wait
		// for initFinished to drop lets the old race end before a second race, whose cars must all
		// move again.
		screen = Until(() => Opponents.All(c => c.getLap() > 1) && Player.getLap() > 1);
		Assert.Matches("CenterBig: (FIRST|SECOND|THIRD)\n", screen);
		Assert.Contains("Title: MAIN MENU", Play.Run("press Return", "wait 5"));
		Until(() => !Race.initFinished);

		CustomRace(2, 1);
		Started();
		Assert.Contains("UpperRight: 1/1", Play.Run("wait 50"));
		Assert.True(Player.getSpeed() > 0 && Opponents.All(c => c.getSpeed() > 0));
	}

	[Fact]
	public void DrivingTurnsBrakesSlowsOnGrassAndStopsAtWalls()
	{
		Play.ToMenu();
		TimeTrial();
		Started();
		Play.Run("wait 50");
		// After 50 frames the kart is at top speed; eight frames of D turn it to 330, and eight of
		// A back to 0.
		Assert.Equal(Car.maxSpeed, Player.getSpeed());
		Play.Run("hold D 8");
		Assert.Equal(330, Player.getAngle());
		Play.Run("hold A 8");
		Assert.Equal(0, Player.getAngle());
		Play.Run("hold S 10");
		Assert.True(Player.getSpeed() < Car.maxSpeed - 5);

		// Turned to 90 it runs onto the infield's grass, where its speed is held to at most
		// maxSpdOnGrass + 1.
		Play.Run("hold A 24", "wait 40");
		Assert.Equal(90, Player.getAngle());
		Assert.True(Player.carZ > -49 * 32, "on the infield's grass");
		Assert.InRange(Player.getSpeed(), 1, Car.maxSpdOnGrass + 1);

		// After 500 more frames it has reached a wall: over the next 50 frames it moves no more
		// than 2, and it stays between z −4×32 and −3×32.
		Play.Run("wait 500");
		float stoppedAt = Player.carZ;
		Play.Run("wait 50");
		Assert.InRange(Player.carZ, stoppedAt - 2, stoppedAt + 2);
		Assert.InRange(Player.carZ, -4 * 32, -3 * 32);
	}

	[Fact]
	public void TimeTrialRecordsTheBestLap()
	{
		// Fresh prefs and a short time trial, so the first finished lap is a new record.
		string prefs = System.IO.Path.GetTempFileName();
		Play.ToMenu(prefs);
		GuidedSteerOn();
		TimeTrial();
		Until(() => Player.getLap() > 1);
		string screen = Play.Run("wait 5");
		Assert.Contains("CenterSmall: NEW RECORD!", screen);
		// bestLap[0], [1] and [2] hold tenths, seconds and minutes, shown as M'S"T; the seconds
		// are also written to the prefs file.
		sbyte[] best = { MainMenu.bestLap[0][0][0], MainMenu.bestLap[1][0][0], MainMenu.bestLap[2][0][0] };
		Assert.True(best[1] > 10);
		Assert.Equal(best[1], PlayerPrefs.GetInt("bestLap[1][0][0]"));
		Assert.Contains("CenterBig: " + best[2] + "'" + best[1] + "\"" + best[0], screen);

		Play.Run("press Return");
		Until(() => !Race.initFinished);
		// A new run with the same file shows that best time on the time trial screen.
		Play.ToMenu(prefs);
		screen = Play.Run("press Return", "press S", "press S", "press Return");
		Assert.Contains("MenuText4: Best Time: " + best[2] + "'" + best[1] + "\"" + best[0], screen);
	}

	[Fact]
	public void ChallengeWinUnlocksTheNextRaceAndALossAsksToTryAgain()
	{
		string prefs = System.IO.Path.GetTempFileName();
		Play.ToMenu(prefs);
		UnityEngine.Random.seed = 1;
		GuidedSteerOn();
		Challenge();
		Started();
		// Holding S brakes the kart for 800 frames, so it finishes sixth: the prefs record 6 and
		// the Next button stays disabled.
		Play.Run("hold S 800");
		Until(() => Player.getLap() > 3, 8000);
		string screen = Play.Run("wait 5");
		Assert.Contains("CenterBig: SIXTH", screen);
		Assert.Contains("CenterSmall: TRY AGAIN", screen);
		Assert.Equal(6, PlayerPrefs.GetInt("challengeResult[0][0][0]"));
		Assert.False(GameObject.Find("Race").GetComponent<Race>().NextButton.enabled);

		Play.Run("press Return");
		Until(() => !Race.initFinished);
		Assert.Contains("MenuText2: Best Result: 6", Play.Run("press Return", "press Return", "press Return", "press Return"));
		// The same seed with no key held ends in FIRST, which stores result 1 and progression 1
		// and enables Next.
		UnityEngine.Random.seed = 1;
		Play.Run("press S", "press Return");
		Started();
		Until(() => Player.getLap() > 3, 8000);
		screen = Play.Run("wait 5");
		Assert.Contains("CenterBig: FIRST", screen);
		Assert.Contains("CenterSmall: NEW RACE UNLOCKED!", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("challengeResult[0][0][0]"));
		Assert.Equal(1, PlayerPrefs.GetInt("challengeProgression[0][0]"));
		Assert.True(GameObject.Find("Race").GetComponent<Race>().NextButton.enabled);

		// RightShift takes Next, which loads track 1 and starts it.
		Play.Run("press RightShift");
		Until(() => Race.initFinished && Race.trackSelected == 1);
		Started();
	}

	[Fact]
	public void PauseResumeRetryAndEscape()
	{
		Play.ToMenu();
		GuidedSteerOn();
		CustomRace(1, 1);
		Started();
		Play.Run("wait 20");
		// Space pauses: over 20 frames neither the kart nor the opponent moves, and a second Space
		// resumes.
		Assert.Contains("CenterBig: PAUSE!", Play.Run("press Space"));
		float x = Player.carX, opponentX = Opponents[0].carX;
		Play.Run("wait 20");
		Assert.Equal(x, Player.carX);
		Assert.Equal(opponentX, Opponents[0].carX);
		Assert.DoesNotContain("PAUSE!", Play.Run("press Space", "wait 5"));
		Assert.NotEqual(x, Player.carX);
		Play.Run("press Space");
		// Return also resumes from the pause.
		Assert.DoesNotContain("PAUSE!", Play.Run("press Return", "wait 5"));

		// Backspace in the pause restarts the race, putting the kart back on the grid at x
		// 28×32+16.
		Play.Run("press Space", "press Backspace");
		Assert.True(Player.onGrid);
		Assert.Equal(28 * 32 + 16, Player.carX);
		Started();

		// Escape in the pause leaves for the main menu.
		Play.Run("press Space", "press Escape");
		Assert.Contains("Title: MAIN MENU", Play.Run("wait 5"));
	}
}

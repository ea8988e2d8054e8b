// Touch controls: the on-screen buttons of the three controller types, the analog stick, and the pause buttons.
using UnityEngine;
using Xunit;
using static RaceTests;

public class TouchTests
{
	/// <summary>
	/// Looked up by name on every access rather than cached, so the object found after a retry or a
	/// return to the menu is the current one; this property hides the type name, which is why the
	/// static members are reached through global::Race.
	/// </summary>
	static Race Race => GameObject.Find("Race").GetComponent<Race>();

	// A touch on the middle of the button for the given frames.
	static string Touch(GUITexture button, int frames = 1)
	{
		// pixelInset is in screen pixels, so the centre is the corner plus half the size: an inset
		// at x 10 with width 80 is touched at x 50.
		Rect r = button.pixelInset;
		return Play.Run("touch " + (r.x + r.width / 2) + " " + (r.y + r.height / 2) + " " + frames);
	}

	// Options > Control moved right the given times, then a time trial started.
	static void RaceWithControl(int moves)
	{
		Play.ToMenu();
		Play.Run("press S", "press S", "press Return", "press S");
		// The number of moves picks the layout the tests below check: 0 digital buttons, 1 analog
		// stick, 2 arrows at the sides.
		for (int i = 0; i < moves; i++)
			Play.Run("press D");
		Play.Run("click MenuText6", "wait 4");
		TimeTrial();
		Started();
		Play.Run("wait 30");
	}

	[Fact]
	public void DigitalButtonsSteerAndBrake()
	{
		RaceWithControl(0);
		Touch(Race.RightButton, 8);
		Assert.Equal(330, Player.getAngle());
		// The pressed texture is shown only while touched and is gone one frame after release.
		Assert.Same(Race.RightButton.GetComponent<HS_PressedButton>().pressedTex, Race.RightButton.texture);
		Play.Run("wait 1");
		Assert.NotSame(Race.RightButton.GetComponent<HS_PressedButton>().pressedTex, Race.RightButton.texture);
		Touch(Race.LeftButton, 8);
		// Eight frames of left undo eight frames of right, so steering is symmetric.
		Assert.Equal(0, Player.getAngle());
		int speed = Player.getSpeed();
		Touch(Race.BButton, 10);
		Assert.True(Player.getSpeed() < speed - 5);
	}

	[Fact]
	public void AnalogStickSteersTowardItsAngleAndReturns()
	{
		RaceWithControl(1);
		Assert.True(MainMenu.analogOn && Race.StickButton.enabled);
		Rect back = Race.StickBackButton.pixelInset, stick = Race.StickButton.pixelInset;
		// The stick's centre when its inset rests on the back's corner, the rest position checked
		// at the end.
		float x = back.x + stick.width / 2, y = back.y + stick.height / 2;
		// Dragging 40 pixels straight up from centre steers to 90 degrees; the drag below, 30 left
		// and 30 down, gives 225.
		Play.Run("touch " + x + " " + (y + 40) + " 40");
		Assert.Equal(90, Player.getAngle());
		Assert.True(Race.StickButton.pixelInset.y > back.y + 10);
		Play.Run("touch " + (x - 30) + " " + (y - 30) + " 40");
		Assert.Equal(225, Player.getAngle());
		// After release the stick slides back to the back's corner within five frames.
		Play.Run("wait 5");
		Assert.Equal(back.x, Race.StickButton.pixelInset.x);
		Assert.Equal(back.y, Race.StickButton.pixelInset.y);
	}

	[Fact]
	public void ArrowsAtTheSidesSteerAndBrake()
	{
		RaceWithControl(2);
		Assert.True(MainMenu.arrowsAtSidesOn);
		Assert.True(Race.LeftButton.pixelInset.x < 100 && Race.RightButton.pixelInset.x > Screen.width - 200);
		Touch(Race.RightButton, 8);
		Assert.Equal(330, Player.getAngle());
		Touch(Race.LeftButton, 8);
		Assert.Equal(0, Player.getAngle());
		int speed = Player.getSpeed();
		Touch(Race.BButton, 10);
		Assert.True(Player.getSpeed() < speed - 5);
		Assert.True(Race.BButtonClone.enabled);
	}

	[Fact]
	public void PauseResumeRetryReturnAndNextByTouch()
	{
		// A fresh prefs file, so the progression set below starts from nothing saved.
		string prefs = System.IO.Path.GetTempFileName();
		Play.Start(prefs);
		PlayerPrefs.SetInt("Header", 1);
		PlayerPrefs.SetInt("challengeProgression[0][0]", 1);
		PlayerPrefs.SetInt("challengeProgression[0][1]", -1);
		Play.ToMenu(prefs);
		GuidedSteerOn();
		CustomRace(1, 1);
		Started();
		// Touch returns the run's output, whose screen texts are checked for the pause banner.
		Assert.Contains("CenterBig: PAUSE!", Touch(Race.PauseButton));
		Assert.DoesNotContain("PAUSE!", Touch(Race.ResumeButton));
		Touch(Race.PauseButton);
		Touch(Race.RetryButton);
		Assert.True(Player.onGrid);
		Started();
		Touch(Race.PauseButton);
		Touch(Race.ReturnButton);
		Assert.Contains("Title: MAIN MENU", Play.Run("wait 5"));
		// Waits until the old race is torn down before the menu keys are sent.
		Until(() => !global::Race.initFinished);

		// the first track again: a finish there enables Next whatever the place, as the next track is open
		Play.Run("press Return", "press Return", "press Return", "press Return", "press A", "press S", "press Return");
		Started();
		Until(() => Player.getLap() > 3, 8000);
		Play.Run("wait 5");
		Touch(Race.NextButton);
		// Next loads the following track, index 1.
		Until(() => global::Race.initFinished && global::Race.trackSelected == 1);
	}
}

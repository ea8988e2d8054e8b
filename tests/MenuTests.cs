// The start: loading screen, logos, the main menu and its screens, options, exit and the menu's effects.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// No shared setup: each test begins its own run with Play.Start or Play.ToMenu, and either one
/// resets the statics first.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Sound 3 is the one the menu plays when a choice cannot be taken: a locked item, or a value
	/// already at its limit.
	/// </summary>
	static AudioSource Sound(int index) => GameObject.Find("Main Menu").GetComponent<MainMenu>().menuSounds[index];

	// Plays the commands with the sound stopped first: then it plays only if they played it.
	static bool Plays(int sound, params string[] commands)
	{
		// AudioSource.Stop clears the playing flag, so isPlaying afterwards can only come from the
		// commands.
		Sound(sound).Stop();
		Play.Run(commands);
		return Sound(sound).isPlaying;
	}

	[Fact]
	public void BootGoesFromLoadingThroughBothLogosToTheMainMenu()
	{
		// The run starts in the Loading scene; 70 frames reach the Race scene with the company
		// logo and 130 more the game logo, after which a click opens the main menu and removes the
		// company logo.
		Play.Start();
		Assert.Equal("Loading", Engine.sceneName);
		Play.Run("wait 70");
		Assert.Equal("Race", Engine.sceneName);
		Assert.Equal(CamStates.inCompLogo, MainCamera.camState);
		Play.Run("wait 130");
		Assert.Equal(CamStates.inGameLogo, MainCamera.camState);
		string screen = Play.Run("click", "wait 2");
		Assert.Equal(CamStates.inMenu, MainCamera.camState);
		Assert.Null(GameObject.Find("companyLogo"));
		// The screen text begins with a header naming the scene and the frame.
		Assert.StartsWith("[Race, frame", screen);
		Assert.Contains("Title: MAIN MENU\nMenuText1: Single Player\nMenuText2: #Local MultiPlayer#\nMenuText3: Online Leaderboards\n"
			+ "MenuText4: Options\nMenuText5: About\nMenuText6: Exit\n", screen);

		// After 20 frames, the shift is the smallest k for which the new text starts with the old
		// text from character k. For an old "ABCDEFG" and a new "DEFG…", k is 3; the test accepts
		// 3 or 4.
		TextMesh scrolling = GameObject.Find("ScrollingText").GetComponent<TextMesh>();
		string shown = scrolling.text;
		Play.Run("wait 20");
		// a character every spdScrlTxt tenths of a second, however many options the screen shows
		Assert.InRange(Enumerable.Range(0, shown.Length + 1).First(k => scrolling.text.StartsWith(shown.Substring(k))), 3, 4);
		// A wait longer than an int can hold is not run; its answer begins with "cannot do".
		Assert.StartsWith("cannot do", Play.Run("wait 99999999999"));
	}

	[Fact]
	public void MenuScreensByKeysAndClicks()
	{
		Play.ToMenu();
		// Return opens Single Player and then the league select, where the A class is shown locked
		// between # marks; choosing it only plays sound 3, and moving back up to B leads to the
		// challenge screen.
		Assert.Contains("Title: LEAGUE SELECT", Play.Run("press Return", "press Return"));
		Assert.Contains("MenuText2: #A Class#", Play.Run("press Return"));
		Assert.True(Plays(3, "press S", "press Return"));
		string screen = Play.Run("press W", "press Return");
		Assert.Contains("Title: CHALLENGE\nMenuText1: Track: Indy\nMenuText2: Best Result: N/R\nMenuText3: Start!\n", screen);

		Play.Run("click MenuText4", "wait 4", "click MenuText3", "wait 4", "click MenuText3", "wait 4");
		screen = Play.Run("click MenuText2", "wait 4");
		// The custom race starts at class B, Indy, 5 opponents and 5 laps. 5 is the most
		// opponents, so ArrowR3 only plays sound 3; two left arrows give 3, two A give 1, and a
		// third A plays sound 3 at the least.
		Assert.Contains("Title: CUSTOM RACE\nMenuText1: Class: B\nMenuText2: Track: Indy\nMenuText3: Opponents: 5\nMenuText4: Laps: 5\n", screen);
		Assert.True(Plays(3, "click ArrowR3", "wait 4"));
		Assert.Contains("Opponents: 3", Play.Run("click ArrowL3", "wait 4", "click ArrowL3", "wait 4"));
		Assert.Contains("Opponents: 1", Play.Run("press A", "press A"));
		Assert.True(Plays(3, "press A"));
		// S moves to laps, and two D raise them from 5 to 7.
		Assert.Contains("Laps: 7", Play.Run("press S", "press D", "press D"));
		// On the class row, D shows the locked A class, and a second D goes back to B; five D on
		// the track row go from Indy to Avenue City, after which D only plays sound 3.
		screen = Play.Run("press W", "press W", "press W", "press D");
		Assert.Contains("MenuText1: #Class: A#", screen);
		screen = Play.Run("press D", "press S", "press D", "press D", "press D", "press D", "press D");
		Assert.Contains("MenuText1: Class: B\nMenuText2: #Track: Avenue City#\n", screen);
		Assert.True(Plays(3, "press D"));

		screen = Play.Run("press S", "press S", "press S", "press S", "press Return", "press S", "press S", "press Return");
		// The time trial screen starts at class B, Indy, 5 laps, and no best time for fresh prefs.
		Assert.Contains("Title: TIME TRIAL\nMenuText1: Class: B\nMenuText2: Track: Indy\nMenuText3: Laps: 5\nMenuText4: Best Time: No time!\nMenuText5: Start!\n", screen);

		Play.Run("press S", "press S", "press S", "press S", "press Return", "press S", "press S", "press S", "press Return");
		screen = Play.Run("press S", "press S", "press Return");
		// Options start at Sound On, Control Digital and Guided Steer Off.
		Assert.Contains("Title: OPTIONS\nMenuText1: Sound: On\nMenuText2: Control: Digital\nMenuText3: Guided Steer: Off\n", screen);
		screen = Play.Run("click MenuText6", "wait 4", "press S", "press S", "press S", "press Return");
		Assert.Contains("Title: ABOUT\nMenuText1: GD/Code/3D/Sounds:\nMenuText2: Alex Marlow\n", screen);
		// About has two pages, and MenuText6 steps from the first to the second and then back to
		// the main menu.
		screen = Play.Run("click MenuText6", "wait 4");
		Assert.Contains("MenuText1: Music:\nMenuText2: Robin Keller\nMenuText4: Thanks for playing!\nMenuText6: <Back\n", screen);
		Assert.Contains("Title: MAIN MENU", Play.Run("click MenuText6", "wait 4"));
	}

	[Fact]
	public void LocalMultiplayerIsLockedInTheFreeBuild()
	{
		Play.ToMenu();
		// In the free build the locked item is drawn with the font1ST material and the open items
		// with font1Menu.
		Assert.True(MainMenu.freeVersion);
		Assert.Equal("font1ST (Instance)", GameObject.Find("MenuText2").renderer.material.name);
		Assert.Equal("font1Menu (Instance)", GameObject.Find("MenuText1").renderer.material.name);
		Assert.True(Plays(3, "click MenuText2", "wait 4"));
		// After the refused click, Return still leaves the main menu on screen.
		Assert.Contains("Title: MAIN MENU", Play.Run("press Return"));
	}

	[Fact]
	public void OptionsAreSavedAndErasedOnlyOnYes()
	{
		// One prefs file is shared by four runs, so options must survive each restart. A turns
		// sound off, setting AudioListener.volume to 0; two D take control from Digital to Arrows
		// at sides; ArrowR3 turns guided steer on.
		string prefs = Path.GetTempFileName();
		Play.ToMenu(prefs);
		string screen = Play.Run("press S", "press S", "press Return", "press A", "press S", "press D", "press D", "click ArrowR3", "wait 4");
		Assert.Contains("MenuText1: Sound: Off\nMenuText2: Control: Arrows at sides\nMenuText3: Guided Steer: On\n", screen);
		Assert.Equal(0, AudioListener.volume);
		// Control cycles through three values: from Arrows at sides, D gives Digital and then
		// Analog, after Digital, Analog, Arrows at sides.
		Assert.Contains("Control: Digital", Play.Run("press W", "press D"));
		Assert.Contains("Control: Analog", Play.Run("press D"));

		// The second run reads sound, Analog and guided steer back from the file. Erase asks
		// first, and No (MenuText3) returns to the options, which the third run shows unchanged.
		Play.ToMenu(prefs);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(MainMenu.analogOn && MainMenu.assistedSteerOn);
		screen = Play.Run("press S", "press S", "press Return", "click MenuText5", "wait 4");
		Assert.Contains("Title: ERASE DATA\nMenuText1: Are you sure?\nMenuText2: Yes\nMenuText3: No\n", screen);
		Assert.Contains("Title: OPTIONS", Play.Run("click MenuText3", "wait 4"));

		Play.ToMenu(prefs);
		Assert.True(!MainMenu.soundOn && MainMenu.analogOn && MainMenu.assistedSteerOn);
		// Yes (MenuText2) erases everything, so the fourth run is back at the defaults, with
		// volume 1.
		Play.Run("press S", "press S", "press Return", "click MenuText5", "wait 4", "click MenuText2", "wait 4");

		Play.ToMenu(prefs);
		Assert.Equal(1, AudioListener.volume);
		Assert.True(MainMenu.soundOn && MainMenu.digitalOn && !MainMenu.analogOn && !MainMenu.assistedSteerOn);
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		Play.ToMenu();
		// Four S from Single Player reach Exit; Return sets Engine.quit.
		Play.Run("press S", "press S", "press S", "press S", "press Return");
		Assert.True(Engine.quit);
		int frame = Engine.frameCount;
		// After quitting, ten waited frames run nothing, so frameCount stays the same.
		Play.Run("wait 10");
		Assert.Equal(frame, Engine.frameCount);
	}

	[Fact]
	public void TheLogoAndMenuEffectsRun()
	{
		Play.Start();
		Play.Run("wait 66");
		// At frame 66 the menu's start banner is fully opaque, and after 25 more frames its tint
		// alpha has dropped below 1.
		Material flag = GameObject.Find("flag").renderer.material, menuStart = GameObject.Find("Menu Start").renderer.material;
		Assert.Equal(1, menuStart.GetColor("_TintColor").a);
		string frames = "";
		for (int i = 0; i < 14; i++)
		{
			Play.Run("wait 1");
			// The fifth character of the flag's texture name is its frame digit; over 14 frames it
			// must show runs of 0, 1, 2 and then 0 again, so the flag loops through three frames.
			frames += flag.mainTexture.name[4];
		}
		Assert.Matches("^0+1+2+0+", frames);
		Play.Run("wait 25");
		Assert.True(menuStart.GetColor("_TintColor").a < 1);
		Assert.Equal(3100, GameObject.Find("Trees").renderer.material.renderQueue);

		Transform water = GameObject.Find("Water").transform;
		// A second water object far from the origin shows that HS_Water moves only y: x and z stay
		// where they were put, and y stays within the limits.
		Transform away = new GameObject("Water away from the origin").transform;
		away.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		away.position = new Vector3(300, 0, -200);
		away.gameObject.AddComponent<HS_Water>();
		float lowest = 0, highest = -100;
		for (int i = 0; i < 400; i++)
		{
			Play.Run("wait 1");
			lowest = System.Math.Min(lowest, water.position.y);
			highest = System.Math.Max(highest, water.position.y);
		}
		// Over 400 frames the scene's water must come within 1 of both limits, so it moves through
		// the whole range.
		Assert.InRange(lowest, HS_Water.lowerLimit, HS_Water.lowerLimit + 1);
		Assert.InRange(highest, HS_Water.upperLimit - 1, HS_Water.upperLimit);
		Assert.Equal(300, away.position.x);
		Assert.Equal(-200, away.position.z);
		Assert.InRange(away.position.y, HS_Water.lowerLimit, HS_Water.upperLimit);
	}
}

// The host's part that Unity's scene files play: builds the game's two scenes in code, with the objects
// the scripts find by name or read from their public fields, and plain values. Textures, materials,
// sounds and meshes are blank placeholders. Used by the example program and by the tests.
using System;
using UnityEngine;

public static class KartScene
{
	/// <summary>
	/// Sets both the length of map.tile and how many "tile_" prefabs BuildRace makes, named tile_0
	/// to tile_143.
	/// </summary>
	public const int TileCount = 144;

	// The settings of the leaderboard server stand-in, and of the hosts the game names.
	public static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

	/// <summary>
	/// Must run before any scene loads, since Engine.LoadScene looks the builder up by name and
	/// runs it.
	/// </summary>
	public static void Register()
	{
		// Layers 8 and 9 match the masks 1 << 8 (256) and 1 << 9 (512) that BuildRace gives the
		// Map, so change the index and the shift together.
		LayerMask.layerNames[8] = "VisibleTiles";
		LayerMask.layerNames[9] = "InvisibleTiles";
		// Engine.LoadScene removes every scene object first, so each builder must make its whole
		// scene again on every load.
		Engine.AddScene("Loading", BuildLoading);
		Engine.AddScene("Race", BuildRace);
	}

	static void BuildLoading()
	{
		GameObject loading = new GameObject("Loading");
		loading.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 256, 128);
		loading.AddComponent<HS_Loading>().timeToLoad = 1000;
	}

	/// <summary>
	/// With no material given, each object gets a Material of its own named after it, so a colour
	/// set on one (logoBack, companyLogo) touches no other; menu lines pass the shared font1Solid
	/// instead.
	/// </summary>
	static GameObject Visual(string name, Transform parent = null, Material material = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<MeshRenderer>().sharedMaterial = material ?? new Material { name = name };
		return go;
	}

	/// <summary>
	/// Adds count AudioSources to the one object and returns them in the order added, e.g. five for
	/// a kart and four for the menu.
	/// </summary>
	static AudioSource[] Sounds(GameObject go, int count)
	{
		var sounds = new AudioSource[count];
		for (int i = 0; i < count; i++)
			sounds[i] = go.AddComponent<AudioSource>();
		return sounds;
	}

	// The HUD's icons: drawn like the buttons, but nothing presses them.
	static GUITexture Icon(string name, Rect inset)
	{
		// The icon is a root object with a placeholder texture of its own, named like the object.
		GUITexture texture = new GameObject(name).AddComponent<GUITexture>();
		texture.pixelInset = inset;
		texture.texture = new Texture { name = name };
		return texture;
	}

	/// <summary>
	/// The default inset is 32 by 32 pixels at the origin.
	/// </summary>
	static GUITexture Icon(string name) => Icon(name, new Rect(0, 0, 32, 32));

	/// <summary>
	/// The pressed texture is named after the button plus "Pressed", e.g. "AButtonPressed".
	/// </summary>
	static GUITexture Button(string name, Rect inset)
	{
		GUITexture texture = Icon(name, inset);
		texture.gameObject.AddComponent<HS_PressedButton>().pressedTex = new Texture { name = name + "Pressed" };
		return texture;
	}

	static GUIText Text(string name) => new GameObject(name).AddComponent<GUIText>();

	// A kart: Car on the root, child 0 with the body and tires (renderers) and the steering animation.
	static GameObject Kart(string name)
	{
		// The tires are children of the body, not of the root, and tires[i] is "tire" + i, so
		// index and name agree.
		GameObject root = new GameObject(name);
		GameObject body = Visual("kart", root.transform);
		body.AddComponent<Animation>().clip = new AnimationClip { name = "steer" };
		Car car = root.AddComponent<Car>();
		car.tires = new Transform[4];
		for (int i = 0; i < 4; i++)
			car.tires[i] = Visual("tire" + i, body.transform).transform;
		car.sounds = Sounds(root, 5);
		return root;
	}

	/// <summary>
	/// Objects are made in the order below, and Engine.Frame sends Start, Update and OnGUI in the
	/// order behaviours were added, so the Race script runs before the menu's and those before the
	/// Map's.
	/// </summary>
	static void BuildRace()
	{
		GameObject rotHelper = new GameObject("CamRotHelper");
		// Unity's Camera.main finds the camera by this tag.
		GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
		// The start position is the same point as gameLogoPos set below.
		cameraObject.transform.position = new Vector3(-2000, 200, 0);
		cameraObject.AddComponent<Camera>().orthographicSize = 100;
		MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();
		mainCamera.rotHelper = rotHelper;
		mainCamera.forwardDist = 64;
		mainCamera.depthDist = -160;
		mainCamera.forwardDistGridAnim = 64;
		mainCamera.depthDistGridAnim = -200;
		mainCamera.relativeHeight = 200;
		mainCamera.rotInterpolationSpeed = 5;
		mainCamera.raceSize = 150;
		mainCamera.menuSize = 100;
		mainCamera.gridSize = 200;
		mainCamera.gameLogoSize = 100;
		mainCamera.xAngleInRace = 60;
		mainCamera.xAngleInGridAnimation = 45;
		mainCamera.xAngleInLevelEditor = 90;
		mainCamera.zoomSpeedLevelEditor = 20;
		// Vector3 is a struct, so both fields get equal but separate values.
		mainCamera.menuPosPlus = mainCamera.menuPosFree = new Vector3(-320, 200, -700);
		mainCamera.gameLogoPos = new Vector3(-2000, 200, 0);
		mainCamera.menuInterpolationSpeed = 2;
		mainCamera.logoAlphaSpeed = 0.5f;

		GameObject player = Kart("Kart");
		mainCamera.plCar = player;
		// Engine.Asset takes the kart and its children out of the scene and unregisters their
		// scripts, so this Car never runs; only copies made with Instantiate do, and the resource
		// name lets scripts load it.
		GameObject opponent = Engine.Asset(Kart("OpCar"));
		Engine.AddResource("OpCar", opponent);

		Race race = new GameObject("Race").AddComponent<Race>();
		race.plCar = player;
		race.gridOffset = new Vector3(16.5f, 0, -16);
		race.bottomOffset = 10;
		race.upperOffset = -10;
		race.leftOffset = 10;
		race.rightOffset = -10;
		race.centerVOffset = -60;
		race.kartMats = new Material[6];
		for (int i = 0; i < 6; i++)
			race.kartMats[i] = new Material { name = "kart" + i };
		race.TLight = new GameObject("TLight");
		Visual("lights", race.TLight.transform).AddComponent<Animation>().clip = new AnimationClip { name = "lights" };
		Visual("pole", race.TLight.transform);
		// LineRenderer is added after Asset, so it belongs to the prefab only and is copied along
		// with it by Instantiate.
		race.origSkid = Engine.Asset(new GameObject("Skid"));
		race.origSkid.AddComponent<LineRenderer>();
		race.raceSounds = Sounds(race.gameObject, 5);
		race.centerBigTxt = Text("CenterBig");
		race.centerSmallTxt = Text("CenterSmall");
		race.upperLTxt = Text("UpperLeft");
		race.upperRTxt = Text("UpperRight");
		race.lowerLTxt = Text("LowerLeft");
		race.guiTime = Icon("guiTime");
		race.guiBest = Icon("guiBest");
		race.guiLap = Icon("guiLap");
		race.guiPos = Icon("guiPos");
		race.guiOvertk = Icon("guiOvertk");
		// The insets are pixel rectangles; each button also gets an HS_PressedButton through
		// Button.
		race.LeftButton = Button("LeftButton", new Rect(20, 20, 64, 64));
		race.RightButton = Button("RightButton", new Rect(120, 20, 64, 64));
		race.StickBackButton = Button("StickBackButton", new Rect(20, 20, 64, 64));
		race.StickButton = Button("StickButton", new Rect(20, 20, 64, 64));
		race.BButton = Button("BButton", new Rect(800, 20, 64, 64));
		race.BButtonClone = Button("BButtonClone", new Rect(700, 20, 64, 64));
		race.AButton = Button("AButton", new Rect(600, 20, 64, 64));
		race.PauseButton = Button("PauseButton", new Rect(20, 700, 64, 64));
		race.ResumeButton = Button("ResumeButton", new Rect(0, 0, 64, 64));
		race.ReturnButton = Button("ReturnButton", new Rect(0, 0, 64, 64));
		race.RetryButton = Button("RetryButton", new Rect(0, 0, 64, 64));
		race.NextButton = Button("NextButton", new Rect(0, 0, 64, 64));

		// Built here so that the menu's objects and scripts sit between the Race's and the Map's
		// in the scene order.
		BuildMenu();

		Map map = new GameObject("Map").AddComponent<Map>();
		// The Map gets one child, named "Invisible".
		new GameObject("Invisible").transform.parent = map.transform;
		map.visibleLayer = 1 << 8;
		map.invisibleLayer = 1 << 9;
		// Every tile is made a prefab at once, so no tile is in the scene until it is
		// instantiated.
		map.tile = new GameObject[TileCount];
		for (int i = 0; i < TileCount; i++)
		{
			map.tile[i] = Engine.Asset(Visual("tile_" + i));
			// The placeholder mesh takes a race tile's extent, TILE_SIZE_X by TILE_SIZE_Y, with a
			// height of 1.
			map.tile[i].renderer.meshSize = new Vector3(Race.TILE_SIZE_X, 1, Race.TILE_SIZE_Y);
		}
		Visual("EditorTileSelected");
		Visual("EditorTileText").AddComponent<TextMesh>();
		// The editor camera starts disabled.
		new GameObject("EditorTileCamera").AddComponent<Camera>().enabled = false;

		GameObject door = Visual("GarageDoor");
		door.transform.position = new Vector3(-320, 0, -400);
		door.AddComponent<AudioSource>();
		HS_GarageDoor garageDoor = door.AddComponent<HS_GarageDoor>();
		garageDoor.openSpeed = 60;
		garageDoor.maxVertPosition = 80;

		// Only this object's own material turns black, since Visual made it a fresh one.
		Visual("logoBack").renderer.sharedMaterial.color = new Color(0, 0, 0, 1);
		Visual("companyLogo").renderer.sharedMaterial.color = new Color(1, 1, 1, 1);
		Visual("gameLogo");
		new GameObject("LogoCamera").AddComponent<Camera>();
		GameObject menuStart = Visual("Menu Start");
		// The colour is set on the "_TintColor" shader property rather than on the material's main
		// colour.
		menuStart.renderer.sharedMaterial.SetColor("_TintColor", new Color(1, 1, 1, 1));
		HS_FontFader fader = menuStart.AddComponent<HS_FontFader>();
		fader.fadeSpeed = 2;
		fader.turnOnTime = 1;
		fader.turnOffTime = 0.5f;
		HS_2DAnim flag = Visual("flag").AddComponent<HS_2DAnim>();
		flag.frameTime = 0.15f;
		flag.animFrames = new[] { new Texture { name = "flag0" }, new Texture { name = "flag1" }, new Texture { name = "flag2" } };
		Visual("Water").AddComponent<HS_Water>();
		Visual("Trees").AddComponent<HS_RenderQueue>().renQueue = 3100;
	}

	/// <summary>
	/// The menu's lines, arrows and back plates are children of "Main Menu", so they go with it
	/// when it is removed.
	/// </summary>
	static void BuildMenu()
	{
		GameObject menuObject = new GameObject("Main Menu");
		MainMenu menu = menuObject.AddComponent<MainMenu>();
		menu.scrnChangeStartTime = 100;
		menu.redBackTex = new Texture { name = "redBack" };
		menu.whiteBackTex = new Texture { name = "whiteBack" };
		menu.font1Solid = new Material { name = "font1Menu" };
		menu.font1Semitrans = new Material { name = "font1ST" };
		menu.maxCharsScrlTxt = 30;
		menu.spdScrlTxt = 2;
		menu.lineSpacing = 40;
		menu.leaderBoardListNameLength = 14;
		menu.leaderBoardRows = 3;
		// Each value is read from an environment variable, with a local default when it is not
		// set.
		menu.hashKey = Setting("KART_HASH_KEY", "local-hash-key");
		// The default URLs use port 8087, which is also Program's default for
		// KART_LEADERBOARD_PORT.
		menu.dbPostURL = Setting("KART_DB_POST_URL", "http://127.0.0.1:8087/post");
		menu.dbGetURL = Setting("KART_DB_GET_URL", "http://127.0.0.1:8087/get");
		// Eight messages, the first of them empty.
		menu.errorMessages = new[] { "", "Login error", "Login cancelled", "No user data", "Facebook unreachable",
			"Sending failed, try later", "No connection, try later", "Refused by the server" };
		menu.menuSounds = Sounds(menuObject, 4);
		menu.menuMusic = menuObject.AddComponent<AudioSource>();

		// menuTxts[0] is the title and [1] to [6] are the lines; the arrow arrays hold the lines'
		// arrows at i - 1.
		menu.menuTxts = new TextMesh[7];
		menu.menuTxts[0] = Visual("Title", menuObject.transform, menu.font1Solid).AddComponent<TextMesh>();
		menu.menuLArrows = new GameObject[6];
		menu.menuRArrows = new GameObject[6];
		for (int i = 1; i <= 6; i++)
		{
			GameObject line = Visual("MenuText" + i, menuObject.transform, menu.font1Solid);
			menu.menuTxts[i] = line.AddComponent<TextMesh>();
			// Engine.Frame sends OnMouseOver and OnMouseExit only to objects with an enabled
			// collider, so without the BoxCollider the line could not be pointed at.
			line.AddComponent<BoxCollider>();
			line.AddComponent<HS_MouseOver>();
			Visual("OptBack", line.transform).renderer.sharedMaterial.mainTexture = menu.whiteBackTex;
			// At this point OptBack is the line's only child, so this finds the object Visual just
			// made.
			line.transform.FindChild("OptBack").gameObject.AddComponent<HS_PressedButton>().pressedTex = menu.redBackTex;
			HS_MouseOver left = Arrow("ArrowL" + i, menuObject), right = Arrow("ArrowR" + i, menuObject);
			// The chained assignment sets both flags to true.
			left.isLeftArrow = right.isRightArrow = true;
			menu.menuLArrows[i - 1] = left.gameObject;
			menu.menuRArrows[i - 1] = right.gameObject;
		}
		HS_MouseOver up = Arrow("ArrowUP", menuObject), down = Arrow("ArrowDN", menuObject);
		up.isUpArrow = down.isDownArrow = true;
		menu.menuUpArrrow = up.gameObject;
		menu.menuDownArrrow = down.gameObject;
		// The scrolling text has no parent, unlike the lines.
		menu.scrollingTxt = Visual("ScrollingText").AddComponent<TextMesh>();
	}

	/// <summary>
	/// The collider makes the arrow pointable, and the HS_MouseOver is returned so that the caller
	/// can set the arrow's direction flag.
	/// </summary>
	static HS_MouseOver Arrow(string name, GameObject menu)
	{
		GameObject arrow = Visual(name, menu.transform);
		arrow.AddComponent<BoxCollider>();
		arrow.AddComponent<HS_PressedButton>().pressedTex = new Texture { name = name + "Pressed" };
		return arrow.AddComponent<HS_MouseOver>();
	}
}

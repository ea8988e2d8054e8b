/*
 * Runs a kart race scene from setup to teardown. InitRace creates opponent cars, colors and skid
 * lines, loads the track, sets opponent and lap counts by mode, and places every car in its garage
 * slot. Update then steps the garage-to-grid transition, and each frame during the race it reads
 * touch and keyboard input, runs the start light, moves and collides cars, draws skids and applies
 * the rules of the current mode. A lap change is found by reading the player's lap before and
 * after the cars move. OnGUI turns the shared lap, time, position and overtake state into text.
 * CheckExit returns control to the main menu and destroys what InitRace created.
 */
using UnityEngine;

public class Race : MonoBehaviour {
	/// <summary>
	/// Number of opponents in the race, set per mode in InitRace. Opponent slots 0 to opQuantity-1
	/// race, and the player always uses grid slot opQuantity.
	/// </summary>
	public static int opQuantity;
	/// <summary>
	/// While true, TrafficLight moves tLightTime from its resting 100 to 99, and that starts the
	/// countdown.
	/// </summary>
	public bool readyToStart = true;
	/// <summary>
	/// Read by InitRace, ModeLogic and OnGUI: 1 championship, 2 time attack, 3 two-player tag, 4
	/// overtake scoring. Only modes 0 and 1 show a live race position.
	/// </summary>
	public static sbyte mode = 0;//this is the default
	public static sbyte trackSelected;
	public static sbyte carType;
	public static sbyte leagueSelected;
	public GameObject plCar;



	/// <summary>
	/// Set back to true at the start of every RaceInput call, so the car accelerates unless a brake
	/// key or the B touch zone clears it.
	/// </summary>
	private bool keyAccel = true;
	private int keySteer = 0;//1=left,2=right,0=nothing
	/// <summary>
	/// Set when start is held while tLightTime is 50 or more. Cleared once start is released after
	/// the light drops under 50. While set, Enter cannot leave a finished race.
	/// </summary>
	private bool keyHold = false;
	/// <summary>
	/// Becomes true when the player's lap passes lapQuantity or when retry is pressed. It hides the
	/// driving controls and moves ModeLogic into its post-race branch.
	/// </summary>
	private bool finished = false;
	private bool keyStart = false;
	private bool keyEnter = false;
	private bool keyPause = false;
	private bool keyReturn = false;
	private bool keyResume = false;
	private bool keyNext = false;
	private bool keyRetry = false;

	/// <summary>
	/// Together with keyPause, stops a finger resting on the pause button from raising the pause
	/// flag again on the next scan.
	/// </summary>
	private bool pauseHold = false;
	/// <summary>
	/// Start-light countdown. 100 means waiting; once under 100 it drops about 10 units per second.
	/// The race starts under 50, lap timing under 30, and the light hides at 1 or less. Example:
	/// from 99 it takes about 4.9 s to reach 50.
	/// </summary>
	private float tLightTime;



	public static bool soundOn;
	public static bool vibrateOn;
	/// <summary>
	/// True while the race is paused. Update then skips every simulation step, and RaceInput shows
	/// the pause buttons.
	/// </summary>
	public static bool pauseApl = false;
	/// <summary>
	/// Reset to opQuantity at each lap end and on retry, and lowered by one through
	/// SetOverTkThisLap. In mode 4 its value at lap end is added to the current player's total.
	/// </summary>
	public static sbyte overTkThisLap = 0;
	/// <summary>
	/// Tile size in world units, used to step through the collision map in GetRealTimePositions.
	/// </summary>
	public static int TILE_SIZE_X = 32;
	public static int TILE_SIZE_Y = 32;
	/// <summary>
	/// Scales Time.deltaTime in the light countdown, the stick return and the message timer, so one
	/// second equals 10 units of tLightTime.
	/// </summary>
	public static int DELTA_T_MULTIPLIER = 10;
	/// <summary>
	/// Its square caps the tile steps walked per car in GetRealTimePositions; 60 gives 3600.
	/// </summary>
	public static int trackSize = 60;


	/// <summary>
	/// Laps per race. The race ends when the player's lap counter reaches lapQuantity + 1, and
	/// lapTime holds one entry per lap.
	/// </summary>
	public static int lapQuantity = 3;



	//===================================map variables go here===========================
	private int[][] gridPos;//one entry per car, op cars first and the player last
	/// <summary>
	/// Added to each grid coordinate, x and z, whenever cars are placed on or moved to the grid.
	/// </summary>
	public Vector3 gridOffset;
	//===================================map variables go here===========================


	public GUIText centerBigTxt;
	public GUIText centerSmallTxt;
	/// <summary>
	/// Pixel margins that InitRace adds when it lays out text and HUD textures against the screen
	/// edges and center.
	/// </summary>
	public int bottomOffset;
	public int upperOffset;
	public int leftOffset;
	public int rightOffset;
	public int centerVOffset;
	/// <summary>
	/// Countdown for on-screen messages: 200 after a lap change, 400 at finish. OnGUI lowers it by
	/// about 100 per second.
	/// </summary>
	private short printTime = 0;
	/// <summary>
	/// Set by Return, Escape, Next or an end-of-race choice. CheckExit then hands over to the menu,
	/// and once the camera is in the menu zone it tears the race down.
	/// </summary>
	private bool exit = false;
	public static bool inMenu = true;
	/// <summary>
	/// Marks a retry, so ModeLogic skips post-race results and resets cars, laps and timers in the
	/// same frame.
	/// </summary>
	private bool retryRace = false;

	/// <summary>
	/// Entries 0 to 4 color opponent slots 0 to 4 and entry 5 colors the player, so six materials
	/// are needed.
	/// </summary>
	public Material[] kartMats;//colors go in engine
	//traffic light vars
	public GameObject TLight;
	private Animation TLAnim;
	public int tlZOffset = 0;//meters from CamPos

	/// <summary>
	/// True after InitRace loads a track. Update runs the race only while this is true and inMenu
	/// is false.
	/// </summary>
	public static bool initFinished = false;



	public GUITexture RightButton;
	public GUITexture LeftButton;
	public GUITexture StickButton;
	public GUITexture StickBackButton;
	public GUITexture BButton;
	public GUITexture BButtonClone;
	public GUITexture AButton;
	public GUITexture PauseButton;
	public GUITexture ResumeButton;
	public GUITexture ReturnButton;
	public GUITexture RetryButton;
	public GUITexture NextButton;
	/// <summary>
	/// Per-frame touch flags, rebuilt from scratch in every RaceInput call.
	/// </summary>
	public static bool virtualLeft = false;
	public static bool virtualRight = false;
	public static bool virtualA = false;
	public static bool virtualB = false;
	public static bool touchedScreen = false;
	public static bool touchedStick = false;
	/// <summary>
	/// Analog stick state is kept across frames so a released knob can glide back to the center.
	/// </summary>
	private int stickAngle = 0;
	private int stickDistanceFromOrigin = 0;
	/// <summary>
	/// Knob travel limit in pixels: a quarter of the stick base width, taken after the base is
	/// resized.
	/// </summary>
	private int stickMaxDistance = 0;
	public float skidYPosition = 0;
	public GameObject origSkid;

	public AudioSource[] raceSounds;//0:pause,1:countdown,2:retire&racefinished,3:movement,4:runningclick



	/// <summary>
	/// Milliseconds since the last live position check. When it reaches 500, Update recomputes
	/// realTimePos and subtracts 500, so positions refresh about twice a second.
	/// </summary>
	private short checkRealTimePos;
	/// <summary>
	/// Three-part best lap, laid out like each lapTime entry. In mode 2 it is loaded from
	/// MainMenu.bestLap and written back on a record.
	/// </summary>
	public sbyte[] bestTime;
	/// <summary>
	/// DrawSkid pairs the first 10 lines with values 0 to 3 of each skid row and the last 10 with
	/// values 4 to 7.
	/// </summary>
	private GameObject[] plSkid = new GameObject[20];//should be the same size on both
	/// <summary>
	/// One row of skid lines per opponent slot. InitRace creates each row with 20 lines and
	/// CheckExit destroys them.
	/// </summary>
	private GameObject[][] opSkid = new GameObject[5][];
	/// <summary>
	/// Opponent slots. InitRace fills only empty slots, and CheckExit destroys and nulls every one.
	/// </summary>
	private GameObject[] opCar = new GameObject[5];


	/// <summary>
	/// One three-part time per lap, at index lap - 1. GameMath.lapTimerCount fills it and retries
	/// clear it.
	/// </summary>
	private sbyte[][] lapTime;
	/// <summary>
	/// Result flags read by OnGUI: a record on the lap just ended, an unlock or saved record, and a
	/// championship race that gave no progress.
	/// </summary>
	private bool recordThisLap = false;
	private bool newRecord = false;
	private bool recordAttemptFailed = false;

	/// <summary>
	/// The player's lap before and after the cars move in this frame; when the two differ, a lap
	/// was completed.
	/// </summary>
	private int carLap = 1;
	private int carNewLap = 1;
	/// <summary>
	/// Final race position in modes 0 and 1. In mode 3 it is 1 while the current runner holds the
	/// record and 2 once the next run has to beat it.
	/// </summary>
	private sbyte racePos = 0;
	/// <summary>
	/// Live position shown during modes 0 and 1, refreshed on the half-second tick.
	/// </summary>
	private sbyte realTimePos = 0;

	/// <summary>
	/// Which player is driving in modes 3 and 4, 0 or 1.
	/// </summary>
	private sbyte playerNum = 0;
	private sbyte p1TotalOverTk = 0;
	private sbyte p2TotalOverTk = 0;
	private sbyte showOverTk = 0;



	/// <summary>
	/// Frame counter state for FPSUpdate, shown by OnGUI outside release builds.
	/// </summary>
	private float fpsSecCount;
	private int fpsFrames;
	private int fps;
	public GUITexture guiTime;
	public GUITexture guiBest;
	public GUITexture guiLap;
	public GUITexture guiPos;
	public GUITexture guiOvertk;
	public GUIText upperRTxt;
	public GUIText upperLTxt;
	public GUIText lowerLTxt;





	/// <summary>
	/// Only sizes the touch controls here. The race itself is built later by InitRace, which an
	/// outside caller must invoke.
	/// </summary>
	void Start(){
		FirstTimeInit();

	}



	/// <summary>
	/// Scales every touch button against the screen width, then places the pause button and derives
	/// stick travel from the resized base. InitRace lays out other elements from these sizes, so
	/// this must run first.
	/// </summary>
	void FirstTimeInit(){



		//resize buttons
		ButtonResizer(BButton,12);	
		ButtonResizer(BButtonClone,12);	
		ButtonResizer(AButton,12);

		ButtonResizer(PauseButton,6);	
		ButtonResizer(ResumeButton,10);
		ButtonResizer(ReturnButton,10);
		ButtonResizer(RetryButton,10);
		ButtonResizer(NextButton,10);
		
		
		ButtonResizer(RightButton, 12);
		ButtonResizer(LeftButton,  12);
		
		ButtonResizer(StickBackButton, 15);
		ButtonResizer(StickButton,     15);
		



		//first guess of positions
		PauseButton.pixelInset = new Rect(20, Screen.height - PauseButton.pixelInset.height + upperOffset, PauseButton.pixelInset.width, PauseButton.pixelInset.height);

		stickMaxDistance = (int)(StickBackButton.pixelInset.width/4);
	}



	public void InitRace() {

		//creates cars for any map
		for (var i1 = 0; i1 < opCar.Length; i1++) {
			if (opCar[i1] == null) {
				opCar[i1] = (GameObject)Instantiate(Resources.Load("OpCar", typeof(GameObject)));
				opCar[i1].name = "OpCar";
			}
		}


		// Releases loaded assets that nothing references any more, after the prefab loads above.
		Resources.UnloadUnusedAssets();

		//change op colors for different maps
		Transform car;
		// Every renderer under a car's first child gets that slot's material: opponent i uses
		// kartMats[i] and the player uses kartMats[5].
		for (var i6 = 0; i6 < opCar.Length; i6++) {
			car = opCar[i6].transform.GetChild(0);
			for (var i7 = 0; i7 < car.childCount; i7++) {
				car.GetChild(i7).renderer.material = kartMats[i6];
			}	
		}

		car = plCar.transform.GetChild(0);
		for (var i8 = 0; i8 < car.childCount; i8++) {
			car.GetChild(i8).renderer.material = kartMats[5];
		}	



		//creates skids for any map
		for (var i9 = 0; i9 < plSkid.Length; i9++) {
			plSkid[i9] = (GameObject)Instantiate(origSkid);
		}
		car=null;
		
		
		for (var i10 = 0; i10 < opCar.Length; i10++) {
			opSkid[i10] = new GameObject[20];
			for (var i11 = 0; i11 < opSkid[i10].Length; i11++) {
				opSkid[i10][i11] = (GameObject)Instantiate(origSkid);
			}
		}
		

		

		//position UI elements
		upperLTxt.pixelOffset = new Vector2((-Screen.width/2+leftOffset)+ PauseButton.pixelInset.width + PauseButton.pixelInset.x + guiLap.pixelInset.width +leftOffset/2,Screen.height/2+upperOffset);//la distancia extra entre right y left es lo que sobra de la luz de velocid respecto del right
		upperRTxt.pixelOffset = new Vector2(Screen.width/2+rightOffset+leftOffset/2,Screen.height/2+upperOffset);
		lowerLTxt.pixelOffset = new Vector2(-Screen.width/2+leftOffset,-Screen.height/2+bottomOffset + StickBackButton.pixelInset.height);

		centerSmallTxt.pixelOffset = new Vector2(0,centerVOffset);

		//for display properties choice
		guiTime.pixelInset=guiOvertk.pixelInset=new Rect(leftOffset+PauseButton.pixelInset.width + PauseButton.pixelInset.x,(Screen.height+upperOffset)-guiTime.pixelInset.height,guiTime.pixelInset.width,guiTime.pixelInset.height);

		guiBest.pixelInset=new Rect(leftOffset+PauseButton.pixelInset.width + PauseButton.pixelInset.x,(Screen.height+upperOffset)-guiTime.pixelInset.height - guiBest.pixelInset.height,guiBest.pixelInset.width,guiBest.pixelInset.height);
		guiLap.pixelInset=new Rect(Screen.width+rightOffset-guiLap.pixelInset.width,(Screen.height+upperOffset)-guiLap.pixelInset.height ,guiLap.pixelInset.width,guiLap.pixelInset.height);
		guiPos.pixelInset=new Rect(Screen.width+rightOffset-guiPos.pixelInset.width,(Screen.height+upperOffset)-guiLap.pixelInset.height-guiPos.pixelInset.height,guiPos.pixelInset.width,guiPos.pixelInset.height);


		//pause
		PauseButton.GetComponent<HS_PressedButton>().ButtonReleased();

		ResumeButton.GetComponent<HS_PressedButton>().ButtonReleased();
		ReturnButton.GetComponent<HS_PressedButton>().ButtonReleased();
		RetryButton.GetComponent<HS_PressedButton>().ButtonReleased();

		NextButton.GetComponent<HS_PressedButton>().ButtonReleased();






		//resize and reposition GUI textures
		if (MainMenu.analogOn || MainMenu.digitalOn) {
			BButton.pixelInset=new Rect(Screen.width - BButton.pixelInset.width - 20,20,BButton.pixelInset.width,BButton.pixelInset.height);
			RightButton.pixelInset=new Rect(LeftButton.pixelInset.x+LeftButton.pixelInset.width + 20,RightButton.pixelInset.y,RightButton.pixelInset.width,RightButton.pixelInset.height);
		}
		if (MainMenu.arrowsAtSidesOn) {
			RightButton.pixelInset=new Rect(Screen.width-20-RightButton.pixelInset.width,RightButton.pixelInset.y,RightButton.pixelInset.width,RightButton.pixelInset.height);
			BButton.pixelInset=new Rect(LeftButton.pixelInset.x+LeftButton.pixelInset.width + 20,BButton.pixelInset.y,BButton.pixelInset.width,BButton.pixelInset.height);
			BButtonClone.pixelInset=new Rect(Screen.width-RightButton.pixelInset.width-BButtonClone.pixelInset.width-40,BButtonClone.pixelInset.y,BButtonClone.pixelInset.width,BButtonClone.pixelInset.height);
		}
		stickAngle=0;
		stickDistanceFromOrigin=0;
		touchedStick=false;



		// Starting at 500 makes the first race frame compute a live position at once.
		checkRealTimePos = 500;//low pressure
		
		pauseApl = false;
		playerNum=0;
		printTime=0;//this prevents the first lap time to be printed from the last race if the cup is continued.
		recordThisLap=newRecord=recordAttemptFailed=false;
		
		//this loads the map
		GameObject map = GameObject.Find("Map");
		map.GetComponentInChildren<Map>().Init();

		// Everything below runs only if the map reports a loaded track. Otherwise initFinished
		// stays false and Update never enters the race branch.
		if (Map.trackLoaded) {

			switch(mode){
			case 1://championship
				opQuantity=5;//car traffic
				lapQuantity=3;//lap quantity
				break;
			case 2://time attack
				opQuantity=0;//no op cars
				bestTime=new sbyte[3];
				bestTime[0]=MainMenu.bestLap[0][carType][trackSelected];
				bestTime[1]=MainMenu.bestLap[1][carType][trackSelected];
				bestTime[2]=MainMenu.bestLap[2][carType][trackSelected];
				break;
			case 3://2p tag
				// Tag starts with the light already at 50, so the car can go at once, and racePos
				// 1 makes the first runner the record holder.
				opQuantity=0;
				//carType won't be changed
				bestTime=new sbyte[3];//best time for both players
				tLightTime = 50;
				racePos = 1;
				break;				
			// Overtake mode clears both totals and starts the lap counter at the opponent count.
			case 4:
				p1TotalOverTk=p2TotalOverTk=0;
				overTkThisLap = (sbyte)opQuantity;//positions of overtakes in vel func
				break;
			}





			plCar.GetComponent<Car>().isRacing = true;
			plCar.GetComponent<Car>().Init(carType);
			plCar.GetComponent<Car>().cpuControl = false;
			plCar.GetComponent<Car>().assistedSteer = MainMenu.assistedSteerOn;
			
			// The test holds exactly when i2 >= opQuantity, so the first opQuantity slots race and
			// the rest stay idle. With opQuantity 0 all five are idle; with 5 all race. Every slot
			// is still initialized with carType.
			for (var i2 = 0; i2 < opCar.Length; i2++) {
				if((opCar.Length-opQuantity) >= (opCar.Length-i2)){
					opCar[i2].GetComponent<Car>().isRacing = false;
				}else{
					opCar[i2].GetComponent<Car>().isRacing = true;
				}
				opCar[i2].GetComponent<Car>().Init(carType);
			}
			
			
			
			//initialize grid positions
			
			//op[] pos is funcOfMode in editor, is where they are outside garage
			//op names=[1stCar] is the most nearer to the1st grid, #5.
			for (var i3 = 0; i3 < opQuantity; i3++) {//keep small opQ few op to leave empty positions
				// Opponents take garage slots 0 to opQuantity-1 and the player takes slot
				// opQuantity, the same indexes used for gridPos later.
				opCar[i3].GetComponent<Car>().GetGaragePositions(i3);
			}
			plCar.GetComponent<Car>().GetGaragePositions(opQuantity);//last position is player's


			// The grid table comes from the player's car and is shared by every later placement,
			// reset and grid animation.
			gridPos=plCar.GetComponent<Car>().getGridPositions();//get grid positions



			//resets lap & time markers
			lapTime=new sbyte[lapQuantity][];
			for(var i4=0;i4<lapQuantity;i4++){
				lapTime[i4]=new sbyte[3];//creates an array for each lap
			}

			// Modes other than time attack start with an empty best time; mode 2 keeps the stored
			// best loaded in the switch.
			if (mode != 2) {
			bestTime=new sbyte[3];
			}

			// Mode 3 keeps the 50 set in the switch, so its light is already past the start
			// threshold.
			if (mode != 3) {
				tLightTime = 100; //start above 50
			}

			TLAnim = TLight.GetComponentInChildren<Animation>().animation;
			// At speed 0 the clip never advances by itself; TrafficLight picks a frame by setting
			// its time directly.
			TLAnim[TLAnim.clip.name].speed = 0;//so it isnt always playing from the start
			



			//prevents from blinking cars when entering
			GameObject cmain = GameObject.Find("Main Camera");
			// Puts the camera's rotation helper over the player car at camera height, with zero
			// rotation.
			cmain.GetComponent<MainCamera>().rotHelper.transform.position = new Vector3(plCar.GetComponent<Car>().carX, MainCamera.CamPosition.y, plCar.GetComponent<Car>().carZ);
			cmain.GetComponent<MainCamera>().rotHelper.transform.eulerAngles = Vector3.zero;//prevents jitter
			Map.trackLoadInit = false;
			// These two flags are what let Update's race branch run from the next frame.
			initFinished = true;
			inMenu = false;
		}
			
	}


	void Update(){
		FPSUpdate();
		
		// The door, garage and grid states come first. Only the default case, which covers
		// readyToRace, runs the race.
		switch (MainMenu.transitionState) {

			case TransitionAnimState.doorOpening:
				break;

			case TransitionAnimState.doorOpened:
				DriveCarsOutsideGarage();
				break;

			case TransitionAnimState.kartsOutsideGarage:
				PositionCarsNearGrid();
				break;

			case TransitionAnimState.gridAnimation:
				DriveCarsToGrid();
				break;

			default:
				if(!inMenu && initFinished){
					CheckExit();
					// carLap is read before the cars move and carNewLap after, so ModeLogic sees a
					// lap change in the frame it happens.
					carLap = GetCarLap();
					RaceInput();
					// CheckPause must come after RaceInput because it consumes that frame's key
					// flags.
					CheckPause();

					if(!pauseApl){
						TrafficLight();
						MoveCars();
						MakeOvertakes();
						CheckCol();
						DrawSkid();
						carNewLap=GetCarLap();
						ModeLogic();
						// Live positions are computed only for modes 0 and 1, and only on the
						// half-second tick.
						if(checkRealTimePos >= 500){
							if(mode == 0 || mode == 1){
							realTimePos=GetRealTimePositions();
							}
						}
					}


				} else if(inMenu && exit && MainCamera.inMenuZone){
				// After CheckExit has set inMenu without the teardown (the camera was not yet in
				// the menu zone), this calls it again until the camera arrives.
				CheckExit();
				}

				//checkRealTimePos timestamp
				if(checkRealTimePos >= 500){
				// The tick keeps running while paused or in the menu. Example: 520 ms becomes 20,
				// then this frame's milliseconds are added.
				checkRealTimePos -= 500;
				}
				checkRealTimePos += (short)(Time.deltaTime * 1000);


				break;

		}
	}



	int GetCarLap(){
		// Reads the lap from the player's Car; Update calls it on both sides of the car movement.
		return plCar.GetComponent<Car>().getLap();
	}

	/// <summary>
	/// Rebuilds this frame's control flags from touches and keys, updates pressed images, and shows
	/// or hides on-screen controls for the race, pause and finish states.
	/// </summary>
	void RaceInput() {
		//reset key states
		keyAccel=true;
		keySteer=0;

		// keyPause is not reset here; the pause scan below manages it across frames.
		keyStart=keyEnter=keyReturn=keyResume=keyNext=keyRetry=touchedScreen=false;



		//reset touch states
		virtualRight=virtualLeft=virtualB=virtualA=false;
		
		//invalid value
		int fingerOnStk=-1;




		//for multi touch
		for (int f = 0; f < Input.touches.Length; f++) {
			//react whatever touch is in all buttons, this can happen with two fingers also, not just mouse

					//accel jig
					if(Input.touches[f].position.x>AButton.pixelInset.x)
						if(Input.touches[f].position.x<AButton.pixelInset.x+AButton.pixelInset.width)
							if(Input.touches[f].position.y<Screen.height/2)
								if(AButton.enabled){
									virtualA=true;
									AButton.GetComponent<HS_PressedButton>().ButtonPressed();
								}

					//accel
		 			if (MainMenu.analogOn || MainMenu.digitalOn) {
					if(Input.touches[f].position.x>Screen.width/2)
						if(Input.touches[f].position.y<Screen.height/2)
							if(BButton.enabled){
								virtualB=true;
								BButton.GetComponent<HS_PressedButton>().ButtonPressed();
								}
					}
					// With side arrows, B covers from its own left edge to the screen middle and
					// the clone from the middle to its own right edge, both in the lower half.
					if(MainMenu.arrowsAtSidesOn){
					if(Input.touches[f].position.x>BButton.pixelInset.x)
						if(Input.touches[f].position.x<Screen.width/2)
							if(Input.touches[f].position.y<Screen.height/2)
								if(BButton.enabled){
									virtualB=true;
									BButton.GetComponent<HS_PressedButton>().ButtonPressed();
								}
					}
					if(MainMenu.arrowsAtSidesOn){
					if(Input.touches[f].position.x>Screen.width/2)
							if(Input.touches[f].position.x<=BButtonClone.pixelInset.x+BButtonClone.pixelInset.width)
							if(Input.touches[f].position.y<Screen.height/2)
								if(BButtonClone.enabled){
									virtualB=true;
									BButtonClone.GetComponent<HS_PressedButton>().ButtonPressed();
								}
					}

					//left
					if (MainMenu.digitalOn) {
					// The digital left zone is everything left of the button's right edge plus 10
					// pixels, in the lower half.
					if(Input.touches[f].position.x<LeftButton.pixelInset.x + LeftButton.pixelInset.width + 10)//extra space
						if(Input.touches[f].position.y<Screen.height/2)
							if(LeftButton.enabled){
								virtualLeft=true;
								LeftButton.GetComponent<HS_PressedButton>().ButtonPressed();
								}
					}
					if(MainMenu.arrowsAtSidesOn){
					if(Input.touches[f].position.x<LeftButton.pixelInset.x + LeftButton.pixelInset.width + 20)//extra space
						if(Input.touches[f].position.y<Screen.height/2)
							if(LeftButton.enabled){
								virtualLeft=true;
								LeftButton.GetComponent<HS_PressedButton>().ButtonPressed();
							}
					}

					//right
					if (MainMenu.digitalOn) {
					// The digital right zone runs from 10 pixels before the right button to the
					// screen middle, in the lower half.
					if(Input.touches[f].position.x>RightButton.pixelInset.x-10)
						if(Input.touches[f].position.x<Screen.width/2)
							if(Input.touches[f].position.y<Screen.height/2)
								if(RightButton.enabled){
									virtualRight=true;
									RightButton.GetComponent<HS_PressedButton>().ButtonPressed();
								}
					}
					if(MainMenu.arrowsAtSidesOn){
					// With side arrows, any lower-half touch right of the clone's right edge
					// steers right.
					if(Input.touches[f].position.x>BButtonClone.pixelInset.x+BButtonClone.pixelInset.width)
						if(Input.touches[f].position.y<Screen.height/2)
							if(RightButton.enabled){
								virtualRight=true;
								RightButton.GetComponent<HS_PressedButton>().ButtonPressed();
							}
					}

					//!-- TOUCH BUTTONS AND SCREEN ---


					//next
					if(Input.touches[f].position.x>NextButton.pixelInset.x)
						if(Input.touches[f].position.x<NextButton.pixelInset.x+NextButton.pixelInset.width)
							if(Input.touches[f].position.y>NextButton.pixelInset.y)
								if(Input.touches[f].position.y<NextButton.pixelInset.y+NextButton.pixelInset.height)
									if(NextButton.enabled){
										keyNext=true;
										NextButton.GetComponent<HS_PressedButton>().ButtonPressed();
									}

					//retry
					if(Input.touches[f].position.x>RetryButton.pixelInset.x)
						if(Input.touches[f].position.x<RetryButton.pixelInset.x+RetryButton.pixelInset.width)
							if(Input.touches[f].position.y>RetryButton.pixelInset.y)
								if(Input.touches[f].position.y<RetryButton.pixelInset.y+RetryButton.pixelInset.height)
									if(RetryButton.enabled){
										keyRetry=true;
										RetryButton.GetComponent<HS_PressedButton>().ButtonPressed();
									}

					//resume
					if(Input.touches[f].position.x>ResumeButton.pixelInset.x)
						if(Input.touches[f].position.x<ResumeButton.pixelInset.x+ResumeButton.pixelInset.width)
							if(Input.touches[f].position.y>ResumeButton.pixelInset.y)
								if(Input.touches[f].position.y<ResumeButton.pixelInset.y+ResumeButton.pixelInset.height)
									if(ResumeButton.enabled){
										keyResume=true;
										ResumeButton.GetComponent<HS_PressedButton>().ButtonPressed();
									}

					//return
					if(Input.touches[f].position.x>ReturnButton.pixelInset.x)
						if(Input.touches[f].position.x<ReturnButton.pixelInset.x+ReturnButton.pixelInset.width)
							if(Input.touches[f].position.y>ReturnButton.pixelInset.y)
								if(Input.touches[f].position.y<ReturnButton.pixelInset.y+ReturnButton.pixelInset.height)
									if(ReturnButton.enabled){
										keyReturn=true;
										ReturnButton.GetComponent<HS_PressedButton>().ButtonPressed();
									}

					//gets finger on Stick
					if (!touchedStick){
					if(Input.touches[f].position.x>StickButton.pixelInset.x)
						if(Input.touches[f].position.x<StickButton.pixelInset.x+StickButton.pixelInset.width)
							if(Input.touches[f].position.y>StickButton.pixelInset.y)
								if(Input.touches[f].position.y<StickButton.pixelInset.y+StickButton.pixelInset.height)
									if(StickButton.enabled){
										touchedStick=true;
										fingerOnStk=f;
									}
					}
		}
	

				//pause
				if (Input.touches.Length != 0) {
					// A finger over the button raises keyPause and pauseHold only if neither is
					// set, and the break ends the scan. If the scan reaches the last finger
					// without that break, both flags clear and the image is released.
					for (int f1 = 0; f1 < Input.touches.Length; f1++) {
						if(Input.touches[f1].position.x>PauseButton.pixelInset.x)
							if(Input.touches[f1].position.x<PauseButton.pixelInset.x+PauseButton.pixelInset.width)
								if(Input.touches[f1].position.y>PauseButton.pixelInset.y)
									if(Input.touches[f1].position.y<PauseButton.pixelInset.y+PauseButton.pixelInset.height)
										if(!pauseHold && !keyPause)
								if(PauseButton.enabled){
											keyPause=true;
											pauseHold=true;
											PauseButton.GetComponent<HS_PressedButton>().ButtonPressed();
											break;//so fingers on pause button with press it repeatedly
								}
						if(f1==Input.touches.Length-1){
							keyPause=false;//if this didnt ran on key pause, that means the last finger doesnt touch the pause button
							pauseHold=false;
							PauseButton.GetComponent<HS_PressedButton>().ButtonReleased();
						}
					}
				} else {
				keyPause=false;
				}


				//if touched nothing
				if(!virtualA){
				if(AButton.texture == AButton.GetComponent<HS_PressedButton>().pressedTex ){
					AButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
				if(!virtualB){
					//below is for if BButton.texture is active
				if(BButton.texture == BButton.GetComponent<HS_PressedButton>().pressedTex){
					BButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
				if(!virtualB){
					//below is for if BButtonClone.texture is active
				if(BButtonClone.texture == BButtonClone.GetComponent<HS_PressedButton>().pressedTex){
					BButtonClone.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
			
				if(!virtualLeft){
				//below is for if LeftButton.texture is active
				if(LeftButton.texture == LeftButton.GetComponent<HS_PressedButton>().pressedTex ){
					LeftButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
					
				}
				if(!virtualRight){
					//below is for if RightButton.texture is active
				if(RightButton.texture == RightButton.GetComponent<HS_PressedButton>().pressedTex){
					RightButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}




				if(!keyReturn){
					if(ReturnButton.texture == ReturnButton.GetComponent<HS_PressedButton>().pressedTex ){
					ReturnButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
				if(!keyResume){
					if(ResumeButton.texture == ResumeButton.GetComponent<HS_PressedButton>().pressedTex ){
					ResumeButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
				if(!keyRetry){
					if(RetryButton.texture == RetryButton.GetComponent<HS_PressedButton>().pressedTex ){
					RetryButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}
				if(!keyNext){
					if(NextButton.texture == NextButton.GetComponent<HS_PressedButton>().pressedTex ){
					NextButton.GetComponent<HS_PressedButton>().ButtonReleased();
					}
				}



				if (MainMenu.analogOn) {
					// The stick runs before the keyboard and button steering below, so those
					// override its keySteer.
					VirtualStick(fingerOnStk);
				}//to avoid from reading during menu's analog stick functions


				if(Input.GetKey("s")||Input.GetKey(KeyCode.DownArrow)||virtualB)
				keyAccel=false;



				// Right is tested after left, so holding both steers right.
				if(Input.GetKey("a")||Input.GetKey(KeyCode.LeftArrow)||virtualLeft)
				keySteer=1;

				if(Input.GetKey("d")||Input.GetKey(KeyCode.RightArrow)||virtualRight)
				keySteer=2;

				if(Input.GetKey("w")||Input.GetKey(KeyCode.UpArrow)||virtualA)
				keyStart=true;

				if(Input.GetKey(KeyCode.Return))
				keyEnter=true;
				// Space counts only on the frame it is pressed.
				if(Input.GetKeyDown("space"))
				keyPause=true;

				// Retry and Next from the keyboard count only while their buttons are on screen.
				if(Input.GetKeyDown(KeyCode.Backspace)&&RetryButton.enabled)
				keyRetry=true;
				if(Input.GetKeyDown(KeyCode.RightShift)&&NextButton.enabled)
				keyNext=true;

				if(Input.GetMouseButtonDown(0))
				touchedScreen=true;




	//ui
	if(!inMenu && initFinished && !BButton.enabled && !pauseApl && !finished){
		PauseButton.enabled=BButton.enabled=true;
		        if (MainMenu.arrowsAtSidesOn) {
					BButtonClone.enabled=true;
				}
			switch(mode){

				case 0:
				case 1:
				guiLap.enabled=guiBest.enabled=guiTime.enabled=guiPos.enabled=true;
				break;

				case 2:
				case 3:
				guiLap.enabled=guiBest.enabled=guiTime.enabled=true;
				break;

				case 4:
				guiLap.enabled=guiOvertk.enabled=true;
				break;
			}

			if (MainMenu.analogOn) {
			StickButton.enabled=StickBackButton.enabled=true;
			}
			
			if(MainMenu.digitalOn||MainMenu.arrowsAtSidesOn){
			LeftButton.enabled=RightButton.enabled=true;
			}

	}




	// Hiding also happens once, keyed on BButton.enabled. On finish the HUD textures are hidden as
	// well.
	if(pauseApl||finished){
		if(BButton.enabled){
			AButton.enabled=StickButton.enabled=StickBackButton.enabled=BButtonClone.enabled=PauseButton.enabled=LeftButton.enabled=RightButton.enabled=BButton.enabled=false;

			if (finished) {
			guiLap.enabled=guiOvertk.enabled=guiPos.enabled=guiTime.enabled=guiBest.enabled=false;
			}
		}
	}


	// When paused, Resume and Return appear unless the editor is active. Modes under 3 add Retry
	// in the middle, with Return left and Resume right; other modes place two buttons either side
	// of the center.
	if(pauseApl){
		if (!Map.editorActive) {//resume,return.
		ResumeButton.enabled=true;
		ReturnButton.enabled=true;
		}

		if(mode<3){
			if (!Map.editorActive) {
			RetryButton.enabled=true;
			}
			
			ResumeButton.pixelInset=new Rect(Screen.width/2-ReturnButton.pixelInset.width/2+RetryButton.pixelInset.width + 20,Screen.height/2 -ResumeButton.pixelInset.height-80,ResumeButton.pixelInset.width,ResumeButton.pixelInset.height);
			ReturnButton.pixelInset=new Rect(Screen.width/2-ReturnButton.pixelInset.width/2-RetryButton.pixelInset.width - 20,Screen.height/2 -ReturnButton.pixelInset.height-80,ReturnButton.pixelInset.width,ReturnButton.pixelInset.height);
			RetryButton.pixelInset=new Rect(Screen.width/2-RetryButton.pixelInset.width/2,Screen.height/2 - RetryButton.pixelInset.height-80,RetryButton.pixelInset.width,RetryButton.pixelInset.height);

		}else{

					ResumeButton.pixelInset=new Rect(Screen.width/2+10,Screen.height/2 -ResumeButton.pixelInset.height-80,ResumeButton.pixelInset.width,ResumeButton.pixelInset.height);
					ReturnButton.pixelInset=new Rect(Screen.width/2-ReturnButton.pixelInset.width-10,Screen.height/2 -ReturnButton.pixelInset.height-80,ReturnButton.pixelInset.width,ReturnButton.pixelInset.height);

		}

	} else {//resets them
		if(!finished){//and is not paused
			// Outside pause and finish, all menu buttons are hidden.
			ReturnButton.enabled=ResumeButton.enabled=NextButton.enabled=RetryButton.enabled=false;
		}

	    if(finished){
		// Modes 0 to 2, a tag run that lost the record, and the second overtake run get Return and
		// Retry. Any other finished case uses the centered Resume, which starts the next player's
		// run.
		if(mode<3 || (mode==3 && racePos != 1) || (mode==4 && playerNum==1)){//after end, r->aMenu;e->retry;n->nextChallenge
			ResumeButton.enabled=false;//and paused? implicit
			ReturnButton.enabled=RetryButton.enabled=true;


			// Next appears in championship after a first place on the current progression track
			// that has something left to unlock. It also appears after a new record, on a track
			// already passed, or for carType 0 once the second class is open. Three buttons then
			// sit around the center.
			if(mode==1 && ((racePos==1 && MainMenu.challengeProgression[leagueSelected][carType]==trackSelected &&  ( (leagueSelected < MainMenu.challengeProgression.Length-1) || carType==0 || (carType==1 && trackSelected < MainMenu.totalTrackQty-1) )) || (newRecord || MainMenu.challengeProgression[leagueSelected][carType] > trackSelected || (carType==0 && MainMenu.challengeProgression[leagueSelected][1] != -1)) )){

							NextButton.enabled=true;
							ReturnButton.pixelInset=new Rect(Screen.width/2-ReturnButton.pixelInset.width/2-RetryButton.pixelInset.width - 20,Screen.height/2 -ReturnButton.pixelInset.height-80,ReturnButton.pixelInset.width,ReturnButton.pixelInset.height);
							RetryButton.pixelInset=new Rect(Screen.width/2-RetryButton.pixelInset.width/2,Screen.height/2 - RetryButton.pixelInset.height-80,RetryButton.pixelInset.width,RetryButton.pixelInset.height);
							NextButton.pixelInset=new Rect(Screen.width/2-NextButton.pixelInset.width/2+RetryButton.pixelInset.width + 20,Screen.height/2 -NextButton.pixelInset.height-80,NextButton.pixelInset.width,NextButton.pixelInset.height);

					}else{//normal two button position

							ReturnButton.pixelInset=new Rect(Screen.width/2-ReturnButton.pixelInset.width-10,Screen.height/2 -ReturnButton.pixelInset.height-80,ReturnButton.pixelInset.width,ReturnButton.pixelInset.height);
							RetryButton.pixelInset=new Rect(Screen.width/2+10,Screen.height/2 - RetryButton.pixelInset.height-80,RetryButton.pixelInset.width,RetryButton.pixelInset.height);

			}
	    }else{
	    // This is a finished tag or overtake run that continues with another player, so only a
	    // centered Resume is offered.
	    ReturnButton.enabled=false;
	    ResumeButton.enabled=true;//final race is finished
	    ResumeButton.pixelInset=new Rect(Screen.width/2-ResumeButton.pixelInset.width/2,Screen.height/2 -ResumeButton.pixelInset.height-80,ResumeButton.pixelInset.width,ResumeButton.pixelInset.height);
		}
	}

	}
	if(exit){
	// Once exit is set, every menu button is hidden for the trip back to the menu.
	RetryButton.enabled=NextButton.enabled=ResumeButton.enabled=ReturnButton.enabled=false;
	}
					
	}







	void CheckPause() {
	// Set only in the call that pauses, so the same keyPause cannot also unpause straight away.
	bool checkIfPaused = false;
					if (keyPause && !pauseApl) {//for use everywhere
						pauseApl = true;
						checkIfPaused=true;
						raceSounds[0].Play();
						// Car sounds of the player and all five opponent slots are paused together
						// and resumed together below.
						plCar.GetComponent<Car>().PauseSounds();

						for (var i3 = 0; i3 < opCar.Length; i3++) {
							opCar[i3].GetComponent<Car>().PauseSounds();
						}

						
					}
					if (pauseApl && !checkIfPaused) {
						// Resume, pause again, Enter or Retry each unpause; a retry is then
						// handled in ModeLogic.
						if (keyResume || keyPause || keyEnter||keyRetry) {
							pauseApl = false;
							raceSounds[1].Play();
							plCar.GetComponent<Car>().ResumeSounds();

							for (var i4 = 0; i4 < opCar.Length; i4++) {
								opCar[i4].GetComponent<Car>().ResumeSounds();
							}
						}
						// Return or Escape plays a sound and sets exit; pauseApl stays true until
						// the menu takes over.
						if (keyReturn || Input.GetKeyDown(KeyCode.Escape)) {
								raceSounds[2].Play();
								exit=true;
						}
						// In the free version a banner ad starts while paused and is finished
						// after resuming, each only when the ad flag is in the other state.
						if (MainMenu.freeVersion &&pauseApl && !MainMenu.adEnabled) {
							GameObject mainmenu = GameObject.Find("Main Menu");
							mainmenu.GetComponentInChildren<MainMenu>().StartBannerAd();
						}
						if (MainMenu.freeVersion &&!pauseApl && MainMenu.adEnabled) {
							GameObject mainmenu1 = GameObject.Find("Main Menu");
							mainmenu1.GetComponentInChildren<MainMenu>().FinishBannerAd();
						}
					}

	}










	/// <summary>
	/// Runs the start light: counts tLightTime down, releases cars below 50, and shows, moves and
	/// animates the light with two cue sounds.
	/// </summary>
	void TrafficLight() {

				//TrafficLight rules
				if (readyToStart && (tLightTime == 100))
					tLightTime = 99;//substracted in one deltaTime

			// The countdown runs only strictly between 0 and 100, so a light resting at 100 or
			// already at 0 stays put.
			if (tLightTime > 0 && tLightTime < 100) {
				tLightTime -= Time.deltaTime * DELTA_T_MULTIPLIER;
			}
			if (tLightTime >= 50 && keyStart) {
				keyHold = true;//also, 50+ means human cant move
			}
			if (tLightTime < 50 && !keyStart) {
						if (keyHold)
							keyHold = false;//this also resets n red lights
			}

			// Below 50 the player leaves the grid at once. Each opponent still on the grid leaves
			// with a chance per frame, since int Random.Range(0,100) returns 0 to 99. Example:
			// skill 30 matches 31 of the 100 values, about 31% per frame.
			if (tLightTime < 50) {
				if (plCar.GetComponent<Car>().onGrid) {
					plCar.GetComponent<Car>().onGrid = false;

				}
				for (var i6 = 0; i6 < opQuantity; i6++) {
							if (opCar[i6].GetComponent<Car>().onGrid && opCar[i6].GetComponent<Car>().skillLevel >= Random.Range(0, 100)) {
								opCar[i6].GetComponent<Car>().onGrid = false;
							}

				}

			}

			//enables mesh only if needed to save CPU
			if (tLightTime > 0) {
				foreach (Transform child in TLight.transform) {
						if (!child.renderer.enabled) {
						child.renderer.enabled = true;
						}
				}	
			}
			// Three static frames are chosen by time: one above 70, one from 50 to 70, and one at
			// 50 or less.
			if (tLightTime > 70) {
						TLAnim[TLAnim.clip.name].time = 0;
			}
			if (tLightTime > 50 && tLightTime <= 70) {
						TLAnim[TLAnim.clip.name].time = 0.0335f;
			}
			if (tLightTime <= 50) {
						TLAnim[TLAnim.clip.name].time = 0.067f;
			}

			TLAnim.Play();

		
		// Above 80 the light approaches with z offset tLightTime - 10, so 99 gives 89 and 80 gives
		// 70, its resting offset. Under 25 it recedes by 225 - 6t: 24 gives 81 and 0 gives 225.
		if(tLightTime > 80){
		TLight.transform.position=new Vector3(MainCamera.CamPosition.x,40,MainCamera.CamPosition.z+tlZOffset+(tLightTime - 10));
		}
		if(tLightTime <= 80 && tLightTime >= 25){//rest
		TLight.transform.position=new Vector3(MainCamera.CamPosition.x,40,MainCamera.CamPosition.z+tlZOffset+70);
		}
		if(tLightTime < 25){
		TLight.transform.position=new Vector3(MainCamera.CamPosition.x,40,MainCamera.CamPosition.z+tlZOffset+(225-tLightTime*6));
		}


		if (tLightTime <= 1) {
				foreach (Transform child in TLight.transform) {
						if (child.renderer.enabled) {
						child.renderer.enabled = false;
						}
				}
		}
		// Each sound window is 2 units wide, about 0.2 s, and the isPlaying check stops it
		// restarting inside that window.
		if (tLightTime <= 70 && tLightTime > 68) {
							if (!raceSounds[3].isPlaying) {
							raceSounds[3].Play();
							}
			}
			if (tLightTime <= 50 && tLightTime > 48) {
							if (!raceSounds[4].isPlaying) {
							raceSounds[4].Play();
							}
			}		
	}




	void MoveCars() {
			// Input drives the player only before finish; afterward ModeLogic calls autoDrive.
			// Opponents beyond opQuantity never move.
			if (!finished) {
					if (plCar.GetComponent<Car>().isRacing) {
						plCar.GetComponent<Car>().moveCar(keyAccel, keySteer);
					}
			}
			for (var i3 = 0; i3 < opQuantity; i3++) {
				if (opCar[i3].GetComponent<Car>().isRacing) {
						opCar[i3].GetComponent<Car>().autoDrive();
				}
			}
	}
	void MakeOvertakes() {
			// Each racing opponent is given the player's position and speed, then every opponent
			// pair is told about each other both ways. With 3 opponents the pairs are (0,1), (0,2)
			// and (1,2).
			for (var i3 = 0; i3 < opQuantity; i3++) {
						opCar[i3].GetComponent<Car>().overTake(plCar.GetComponent<Car>().carX, plCar.GetComponent<Car>().carZ,plCar.GetComponent<Car>().getSpeed());
			}
			for (var i6 = 0; i6 < (opQuantity - 1); i6++) {
						for (var i7 = i6; i7 < opQuantity; i7++) {
							if (i6 != i7) {
								opCar[i6].GetComponent<Car>().overTake(opCar[i7].GetComponent<Car>().carX, opCar[i7].GetComponent<Car>().carZ,opCar[i7].GetComponent<Car>().getSpeed());
								opCar[i7].GetComponent<Car>().overTake(opCar[i6].GetComponent<Car>().carX, opCar[i6].GetComponent<Car>().carZ,opCar[i6].GetComponent<Car>().getSpeed());
							}
						}
			}
	}
	void CheckCol() {

			// Collision corners are passed in order 0, 2, 3, 1. The last argument names the other
			// car: its opponent slot, or 5 for the player.
			for (var i3 = 0; i3 < opQuantity; i3++) {//player and op collide against each other
				plCar.GetComponent<Car>().checkCol(opCar[i3].GetComponent<Car>().getColPosition(0), opCar[i3].GetComponent<Car>().getColPosition(2), opCar[i3].GetComponent<Car>().getColPosition(3), opCar[i3].GetComponent<Car>().getColPosition(1),opCar[i3].GetComponent<Car>().getOldSpeed(),i3);//2 and 3 are swaped but still different from the other
				opCar[i3].GetComponent<Car>().checkCol(plCar.GetComponent<Car>().getColPosition(0), plCar.GetComponent<Car>().getColPosition(2), plCar.GetComponent<Car>().getColPosition(3), plCar.GetComponent<Car>().getColPosition(1),plCar.GetComponent<Car>().getOldSpeed(),5);
			}

			for (var i6 = 0; i6 < (opQuantity - 1); i6++) {//this eliminates collisions agains eachself (by the ending loops)
						for (var i7 = i6; i7 < opQuantity; i7++) {
							if (i6 != i7) {
								// Each unordered opponent pair is checked once in each direction,
								// as in MakeOvertakes.
								opCar[i6].GetComponent<Car>().checkCol(opCar[i7].GetComponent<Car>().getColPosition(0), opCar[i7].GetComponent<Car>().getColPosition(2), opCar[i7].GetComponent<Car>().getColPosition(3), opCar[i7].GetComponent<Car>().getColPosition(1),opCar[i7].GetComponent<Car>().getOldSpeed(),i7);
								opCar[i7].GetComponent<Car>().checkCol(opCar[i6].GetComponent<Car>().getColPosition(0), opCar[i6].GetComponent<Car>().getColPosition(2), opCar[i6].GetComponent<Car>().getColPosition(3), opCar[i6].GetComponent<Car>().getColPosition(1),opCar[i6].GetComponent<Car>().getOldSpeed(),i6);
							}
						}
			}

	}
	void DrawSkid() {
	// Copies each car's skid coordinates into line renderers at height skidYPosition. Each skid
	// row gives one line from values 0 to 3 and a second from values 4 to 7.
	for (var i3 = 0; i3 < plSkid.Length/2; i3++) {//creates skids for each wheel
				plSkid[i3].GetComponent<LineRenderer>().SetPosition(0,new Vector3(plCar.GetComponent<Car>().skid[i3][0],skidYPosition,plCar.GetComponent<Car>().skid[i3][1]));
				plSkid[i3].GetComponent<LineRenderer>().SetPosition(1,new Vector3(plCar.GetComponent<Car>().skid[i3][2],skidYPosition,plCar.GetComponent<Car>().skid[i3][3]));
	}
	for (var i4 = 0; i4 < plSkid.Length/2; i4++) {//creates skids for each wheel
				plSkid[i4+10].GetComponent<LineRenderer>().SetPosition(0,new Vector3(plCar.GetComponent<Car>().skid[i4][4],skidYPosition,plCar.GetComponent<Car>().skid[i4][5]));
				plSkid[i4+10].GetComponent<LineRenderer>().SetPosition(1,new Vector3(plCar.GetComponent<Car>().skid[i4][6],skidYPosition,plCar.GetComponent<Car>().skid[i4][7]));
	}

		// Opponent rows use the player's half-length, so each opSkid row needs at least 20 lines.
		for (var i3 = 0; i3 < opQuantity; i3++) {//creates skids for each wheel
			for (var i4 = 0; i4 < plSkid.Length/2; i4++) {
				opSkid[i3][i4].GetComponent<LineRenderer>().SetPosition(0,new Vector3(opCar[i3].GetComponent<Car>().skid[i4][0],skidYPosition,opCar[i3].GetComponent<Car>().skid[i4][1]));
				opSkid[i3][i4].GetComponent<LineRenderer>().SetPosition(1,new Vector3(opCar[i3].GetComponent<Car>().skid[i4][2],skidYPosition,opCar[i3].GetComponent<Car>().skid[i4][3]));
			}
			for(var i5=0;i5<plSkid.Length/2;i5++){
						opSkid[i3][i5+10].GetComponent<LineRenderer>().SetPosition(0,new Vector3(opCar[i3].GetComponent<Car>().skid[i5][4],skidYPosition,opCar[i3].GetComponent<Car>().skid[i5][5]));
						opSkid[i3][i5+10].GetComponent<LineRenderer>().SetPosition(1,new Vector3(opCar[i3].GetComponent<Car>().skid[i5][6],skidYPosition,opCar[i3].GetComponent<Car>().skid[i5][7]));
			}
		} 
	}


	/// <summary>
	/// Applies per-frame race rules. It times laps, handles lap ends, records and overtake totals,
	/// then handles retry, next, finish and the end-of-race choices, and resets cars when another
	/// run starts.
	/// </summary>
	void ModeLogic() {

	//lap time
					if (tLightTime < 30 && carLap <= lapQuantity) {
						GameMath.lapTimerCount(lapTime, (sbyte)(carLap - 1));
					}

					//polish recording racelap and printTime when ended
					if (carLap != carNewLap) {
						if (mode < 2) {
							// Modes 0 and 1 take a position from the lap just ended.
							racePos = GetRacePosition();
						}
						// The lap message shows only for laps that do not end the race; OnGUI sets
						// its own timer at finish.
						if(carNewLap<lapQuantity+1){
						printTime = 200;//resets on change
						}

						// GameMath.getBestTime compares the lap just ended with bestTime. In time
						// attack a record is copied into MainMenu and PlayerPrefs and marked as
						// not yet sent.
						recordThisLap = GameMath.getBestTime(lapTime, (sbyte)(carLap - 1),bestTime);
						if(recordThisLap && mode == 2){
						MainMenu.bestLap[0][carType][trackSelected]=bestTime[0];
						MainMenu.bestLap[1][carType][trackSelected]=bestTime[1];
						MainMenu.bestLap[2][carType][trackSelected]=bestTime[2];

						PlayerPrefs.SetInt("bestLap[0]["+carType+"]["+trackSelected+"]",bestTime[0]);//best lap recorded is stored forever, not per session
						PlayerPrefs.SetInt("bestLap[1]["+carType+"]["+trackSelected+"]",bestTime[1]);
						PlayerPrefs.SetInt("bestLap[2]["+carType+"]["+trackSelected+"]",bestTime[2]);
						newRecord=true;
						MainMenu.bestLapSent[carType][trackSelected]=false;
						PlayerPrefs.SetInt("bestLapSent["+carType+"]["+trackSelected+"]",System.Convert.ToInt32(MainMenu.bestLapSent[carType][trackSelected]));
						}

						// In tag, beating the best lap keeps the current runner as record holder.
						if(recordThisLap && mode == 3){
						racePos = 1;
						}

						if(mode==4){
							switch (playerNum) {
								case 0:
								p1TotalOverTk+=overTkThisLap;
								break;
								case 1:
								p2TotalOverTk+=overTkThisLap;
								break;
							}

						// showOverTk keeps the finished lap's count for OnGUI before the counter
						// restarts at opQuantity.
						showOverTk = overTkThisLap;
						overTkThisLap=(sbyte)opQuantity;
					}

				}




		// Retry sets finished and retryRace together, so the reset block at the end runs in this
		// same call.
		if (keyRetry) {//exactly the same as next challenge button is pressed @end race
				raceSounds[1].Play();
							finished = true;
							retryRace = true;
							pauseApl = false;
		}
				if (keyNext) {
				exit=true;
				MainMenu.nextChallenge=true;
				}



				// Runs every frame after finish: the player car drives itself and championship
				// results are saved.
				if (finished && !retryRace) {

					plCar.GetComponent<Car>().autoDrive();
					if (plCar.GetComponent<Car>().getCheckPoint() >= 1) {//forcedbrake if gone offcourse
						keyAccel=false;
					}

					if(mode==1){//challengemode is treated different

						// Keeps the best finishing position per league, class and track, where 0
						// means no result yet. Example: stored 3, racePos 2, and 2 is saved.
						if (racePos < MainMenu.challengeResult[leagueSelected][carType][trackSelected]  || MainMenu.challengeResult[leagueSelected][carType][trackSelected]==0) {
								MainMenu.challengeResult[leagueSelected][carType][trackSelected] = racePos;
								PlayerPrefs.SetInt("challengeResult["+leagueSelected+"]["+carType+"]["+trackSelected+"]",MainMenu.challengeResult[leagueSelected][carType][trackSelected]);
						}

							//progress with challengeProgression
							if (MainMenu.challengeProgression[leagueSelected][carType] == trackSelected) {//progression= position
									if (  (carType==1) || (carType==0 && MainMenu.challengeProgression[leagueSelected][1]==-1)  ){//same as main menu
										if (racePos == 1) {//progress only with first pos
												if(trackSelected < MainMenu.leagueList[leagueSelected].Length-1){
												MainMenu.challengeProgression[leagueSelected][carType] += 1;//same as main menu
												newRecord=true;
												}
												// A win on the last kart-class track opens the
												// second class at index 0.
												if(trackSelected == MainMenu.leagueList[leagueSelected].Length-1 && carType==0 && MainMenu.challengeProgression[leagueSelected][1]==-1){//is kart champ and last race wo got 1st
												MainMenu.challengeProgression[leagueSelected][1]=0;
												PlayerPrefs.SetInt("challengeProgression["+leagueSelected+"][1]",0);//same as main menu
												newRecord=true;//stays one to enable next challenge button
											}
										} else {//if you did not got first,track stays training session
											recordAttemptFailed=true;
										}
									}
							}
							// Progression is saved on every post-race frame, whether or not it
							// changed.
							PlayerPrefs.SetInt("challengeProgression["+leagueSelected+"]["+carType+"]",MainMenu.challengeProgression[leagueSelected][carType]);
					}

				}

				if (!finished) {
						// Example: with 3 laps, the race ends when the lap counter reaches 4.
						if (carLap == (lapQuantity + 1)) {//counts lap time too. ok
							finished = true;
						}
				}

				//if enter or pause or esc after race end,return, end of game
				if (keyEnter && !keyHold || keyReturn || keyResume) {
						if (finished) {
							if(mode<3){
							exit=true;
							}else{


							if(mode==3){

								// The record holder hands over: the light is set to 40, the car
								// restarts on grid slot 4 and lap times clear.
								if(racePos==1){//retry race (active if you are the lap leader)
								tLightTime = 40;
								carLap = 1;
								racePos = 2;//alternates between 2 and 1,because the oldpos is stored in racepos
								finished = false;
								recordThisLap = false;//still here, this emables the new record msg display
								plCar.GetComponent<Car>().reset();
								plCar.GetComponent<Car>().setPosition(gridPos[4][0] + (int)gridOffset.x, gridPos[4][1] + (int)gridOffset.z);

								// The car restarts at a quarter of Car.maxSpeed and already off
								// the grid.
								plCar.GetComponent<Car>().setSpeed((sbyte)(Car.maxSpeed/4));
								plCar.GetComponent<Car>().onGrid=false;

												for (var g=0;g<lapQuantity;g++) {
													for (var g2 = 0; g2 <=2; g2++) {//nothing leftover in the array
														lapTime[g][g2] = 0;
													}
												}

									if (playerNum == 0) {
										playerNum=1;
									}else{
										playerNum=0;
									}

								}else{
									exit = true;
								}

							}

							// After player 1's overtake run, every car and timer is reset for
							// player 2. A second finish exits.
							if(mode==4){
								if(playerNum==0){
								carLap = 1;
								overTkThisLap = (sbyte)opQuantity;
								tLightTime = 100;
								printTime=0;
								finished = false;

								// Slots 0 to opQuantity-1 are opponents and slot opQuantity is the
								// player.
								for (var i1 = 0; i1 <= opQuantity; i1++) {
									if(i1<opQuantity){
										opCar[i1].GetComponent<Car>().reset();
										opCar[i1].GetComponent<Car>().setPosition(gridPos[i1][0] + (int)gridOffset.x, gridPos[i1][1] + (int)gridOffset.z);
									}
									if(i1==opQuantity){
										plCar.GetComponent<Car>().setPosition(gridPos[i1][0] + (int)gridOffset.x, gridPos[i1][1] + (int)gridOffset.z);
										plCar.GetComponent<Car>().reset();
										plCar.GetComponent<Car>().moveCar(false,0);
									}
								}

								for (var g5=0;g5<lapQuantity;g5++) {
									for (var g6 = 0; g6 <=2; g6++) {//nothing leftover in the array
										lapTime[g5][g6] = 0;
									}
								}

								playerNum=1;//after this, playernum not used in same mode

								}else{
									exit = true;//second and final game
								}



							}

							}

							// Plays whenever a finished race takes one of these choices, including
							// an exit.
							raceSounds[1].Play();
						}

	}

				// Shared reset for a retry: player 1 starts again, totals and lap times clear, and
				// every car returns to its grid slot.
				if (finished && retryRace) {

							carLap = 1;
							overTkThisLap = (sbyte)opQuantity;
							tLightTime = 100;
							printTime=0;
							finished = false;
							retryRace = false;

							recordAttemptFailed=false;//take away try again

							playerNum=0;//retry 2p tag & challenge from beginning

							p1TotalOverTk=p2TotalOverTk=0;//race lasts 1 lap, so reset on both retry& next ch


					for (var i5 = 0; i5 <= opQuantity; i5++) {
						if(i5<opQuantity){
							opCar[i5].GetComponent<Car>().reset();
							opCar[i5].GetComponent<Car>().setPosition(gridPos[i5][0] + (int)gridOffset.x, gridPos[i5][1] + (int)gridOffset.z);
						}
						if(i5==opQuantity){
								plCar.GetComponent<Car>().setPosition(gridPos[i5][0] + (int)gridOffset.x, gridPos[i5][1] + (int)gridOffset.z);
								plCar.GetComponent<Car>().reset();
								plCar.GetComponent<Car>().moveCar(false,0);
						}
					}
					//reset lap,pos

					if (mode == 3) {
						for (var j = 0; j <= 2; j++) {
							bestTime[j] = 0;
						}
					}

					for (var i6=0;i6<lapQuantity;i6++) {
						for (var i7 = 0; i7 <=2; i7++) {//nothing leftover  in the array
							lapTime[i6][i7] = 0;
						}
					}


			}

	}



	/// <summary>
	/// Returns the player's live place. Opponents on a later lap or checkpoint count ahead and
	/// those behind are dropped. If any share the player's lap and checkpoint, each tied car walks
	/// the collision map toward the next checkpoint cell, and the step counts decide the order.
	/// </summary>
	sbyte GetRealTimePositions() {
		// One slot per opponent plus the player in the last slot, opQuantity. A slot of -1 means
		// the car takes no part in the distance walk.
		int[] realTimePositions=new int[opQuantity+1];
		bool isTiedwith=false;
		sbyte tiedCheckpoint=0;
		// This local hides the field of the same name; the caller stores the result.
		sbyte realTimePos=1;
			for (var i1 = 0; i1 < opQuantity; i1++) {
					if (opCar[i1].GetComponent<Car>().getLap() > carNewLap) {//entire lap ahead
						realTimePos++;
						realTimePositions[i1]=-1;
					} else if(opCar[i1].GetComponent<Car>().getLap() == carNewLap){
									if (opCar[i1].GetComponent<Car>().getCheckPoint() > plCar.GetComponent<Car>().getCheckPoint()) {//ahead
										realTimePos++;
										realTimePositions[i1]=-1;
									
									}

									// Tied opponents keep 0 in their slot and are ranked later by
									// distance. tiedCheckpoint records the shared checkpoint.
									if (opCar[i1].GetComponent<Car>().getCheckPoint() == plCar.GetComponent<Car>().getCheckPoint()) {//on same checkpoint
										isTiedwith=true;
										tiedCheckpoint=plCar.GetComponent<Car>().getCheckPoint();

									}

									if (opCar[i1].GetComponent<Car>().getCheckPoint() < plCar.GetComponent<Car>().getCheckPoint()) {//behind
										realTimePositions[i1]=-1;
									}



					}

					if (opCar[i1].GetComponent<Car>().getLap() < carNewLap) {
							realTimePositions[i1]=-1;
					}
			}

				// With no tie, the count of cars clearly ahead is the answer.
				if(!isTiedwith){
				return realTimePos;
				}



		for (var futurePlayerPos=0;futurePlayerPos<realTimePositions.Length;futurePlayerPos++) {//go along op car and check who is behind by how much
			if (realTimePositions[futurePlayerPos] != -1) {//bypass those not to be considered
				int[] pos=new int[2];
				short p=0;

				// Slots before the last use the opponent's position; the last slot uses the
				// player's.
				if (futurePlayerPos < realTimePositions.Length-1) {//not pl
					pos[0]=(int)opCar[futurePlayerPos].GetComponent<Car>().carX;
					pos[1]=(int)opCar[futurePlayerPos].GetComponent<Car>().carZ;
				}
				if (futurePlayerPos == realTimePositions.Length-1) {//pl
					pos[0]=(int)plCar.GetComponent<Car>().carX;
					pos[1]=(int)plCar.GetComponent<Car>().carZ;
				}



				// Each remaining car steps tile by tile from its own position, counting steps,
				// until it reaches a cell type matched to tiedCheckpoint or cell 79. trackSize
				// squared caps the walk.
				while(realTimePositions[futurePlayerPos] < trackSize * trackSize){//go trought tilemap

					short cell = LayerEvents.getCellFromPosition(Car.colMap, pos[0], pos[1], TILE_SIZE_X, TILE_SIZE_Y);//colmap because have tpl crossing
					short cellType = LayerEvents.getCellTypeFromPosition(Car.colMap, pos[0], pos[1], TILE_SIZE_X, TILE_SIZE_Y);



					if((tiedCheckpoint==0 && (cellType==3 || cellType==6))||(tiedCheckpoint==1 && (cellType==4 || cellType==7))||(tiedCheckpoint==2 && (cellType==5 || cellType==8)) || (tiedCheckpoint==-1 && (cellType==5 || cellType==8)) || cell==79){
						break;//arrived at the checkpoint before op check?,then track not checked counts
					}




			// The cell id sets the step direction p in degrees. Ids not listed keep the previous
			// step's direction, which starts at 0 for each car.
			switch(cell){
				case 48:
				case 55:
				case 57:
				case 60:
				case 68:
				case 75:
				case 77:
				case 89:
				case 96:
				case 97:
				case 102:
				case 104:
				case 110:
				case 112:
				case 118:
				case 119:
				case 120:
				case 121:
				case 122:
				case 123:
				case 124:
				case 125:
				case 126:
				case 127:
				case 128:
				case 130:
				case 137:
				p=0;
				break;

				case 47:
				case 59:
				case 67:
				case 82:
				case 83:
				case 86:
				case 87:
				case 88:
				case 108:
				case 109:
				case 116:
				case 117:
				case 134:
				case 135:
				case 136:
				p=90;
				break;

				case 50:
				case 56:
				case 58:
				case 62:
				case 70:
				case 76:
				case 78:
				case 91:
				case 98:
				case 99:
				case 100:
				case 101:
				case 103:
				case 105:
				case 111:
				case 113:
				case 129:
				case 131:
				case 139:
				p=180;
				break;

				case 49:
				case 61:
				case 69:
				case 80:
				case 81:
				case 84:
				case 85:
				case 90:
				case 106:
				case 107:
				case 114:
				case 115:
				case 132:
				case 133:
				case 138:
				p=270;
				break;

				case 51:
				case 63:
				case 71:
				case 92:
				case 140:
				p=45;
				break;

				case 54:
				case 66:
				case 74:
				case 95:
				case 143:
				p=135;
				break;

				case 53:
				case 65:
				case 73:
				case 94:
				case 142:
				p=225;
				break;

				case 52:
				case 64:
				case 72:
				case 93:
				case 141:
				p=315;
				break;

			}

						// Moves one tile scaled by GameMath.cos and sin of p divided by 1000, then
						// counts the step.
						pos[0]+=((TILE_SIZE_X*GameMath.cos(p))/1000);
						pos[1]+=((TILE_SIZE_Y*GameMath.sin(p))/1000);
						realTimePositions[futurePlayerPos]++;

				}
			}
		}
		//check op positions against the player's
			for (var opPos =0;opPos < realTimePositions.Length-1;opPos++) {
				if (realTimePositions[opPos] != -1) {
					if (realTimePositions[opPos] <= realTimePositions[opQuantity]) {//op pos's less than player
							realTimePos++;
					}
				}
			}
	return realTimePos;
	}



	public static void SetOverTkThisLap (){
	// Lowers the shared overtake counter that ModeLogic adds to a player's total at lap end.
	overTkThisLap--;
	}



	void CheckExit() {
			// Hands over to the menu once, then tears down only when the camera is in the menu
			// zone. Otherwise exit stays true and Update calls this again.
			if (exit){
				inMenu=true;


						plCar.GetComponent<Car>().StopSounds();
						for (var i8 = 0; i8 < opCar.Length; i8++) {
							opCar[i8].GetComponent<Car>().StopSounds();
						}
				




				GameObject mmenu = GameObject.Find("Main Menu");
				mmenu.GetComponent<MainMenu>().Init();

				foreach (Transform child in TLight.transform) {
						if (child.renderer.enabled) {
						child.renderer.enabled = false;
						}
				}
				// Zero stops the countdown and keeps the light hidden.
				tLightTime=0;


				if(MainCamera.inMenuZone){//camera transition

					//re-hides cars, lines and colmap
					plCar.GetComponent<Car>().SetVisibility(false);
					for (var j6 = 0; j6 < opCar.Length; j6++) {
						opCar[j6].GetComponent<Car>().SetVisibility(false);
					}
					for (var j7 = 0; j7 < plSkid.Length; j7++) {
							plSkid[j7].GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
							plSkid[j7].GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
					}
					for (var j8 = 0; j8 < opCar.Length; j8++) {
						for (var j9 = 0; j9 < opSkid[j8].Length; j9++) {
							opSkid[j8][j9].GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
							opSkid[j8][j9].GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
						}
					}


					//resets op,pl&skid to go clean to the menu
					plCar.GetComponent<Car>().reset();
					for (var j11 = 0; j11 < opCar.Length; j11++) {
						opCar[j11].GetComponent<Car>().reset();
					}

					//destroy unused op cars prefabs for memory
					for (var i12 = 0; i12 < opCar.Length; i12++) {
							if (opCar[i12]!=null) {
								Destroy(opCar[i12]);
								opCar[i12]=null;
							}
					}
					//destroy skids for memory
					for (var i13 = 0; i13 < plSkid.Length; i13++) {
								Destroy(plSkid[i13]);
								plSkid[i13]=null;
					}
					for (var i14 = 0; i14 < opCar.Length; i14++) {
						for (var i15 = 0; i15 < opSkid[i14].Length; i15++) {
								Destroy(opSkid[i14][i15]);
								opSkid[i14][i15]=null;
						}
					}




					//reset for next game, !! THIS IS IN INIT BUT IT CANT BE MOVED TO RESET HERE, SLOW,MIGTH NOT WORK
					exit=initFinished=finished=Map.editorActive=false;

				}

			}
	}



	/// <summary>
	/// Maps the held touch to a knob offset and angle, glides the knob home when released, and
	/// steers the player toward the stick angle. fingerOnStk is -1 unless RaceInput saw the knob
	/// grabbed this frame.
	/// </summary>
	void VirtualStick(int fingerOnStk){
			// The center is the base's corner plus half the knob size.
			Vector2 centerStk = new Vector2(StickBackButton.pixelInset.x + StickButton.pixelInset.width/2, StickBackButton.pixelInset.y + StickButton.pixelInset.height/2);
			Vector2 newpos;
			short returnSpeed = 50;
			
			short plAngle=plCar.GetComponent<Car>().getAngle();
			int deadZoneradio=2;
			int[] distanceFromOrigin=new int[Input.touches.Length];


	// While the stick is already held, the touch nearest the center is taken as the stick finger.
	if(touchedStick && fingerOnStk==-1){
	 //only change if the finger on the stk is not on the bs stk
			for (var i1 = 0; i1 < Input.touches.Length; i1++) {
				distanceFromOrigin[i1]=GameMath.getDistance((int)centerStk.x,(int)centerStk.y,(int)Input.touches[i1].position.x,(int)Input.touches[i1].position.y);
					if(i1==0)
						fingerOnStk=0;

					if(i1>0)
						if(distanceFromOrigin[i1]<distanceFromOrigin[fingerOnStk])
							fingerOnStk=i1;
			}
	}



	// The && binds first, so the stick is also released whenever no touches remain.
	if(touchedStick && (Input.GetTouch(fingerOnStk).phase == TouchPhase.Ended 
		|| Input.GetTouch(fingerOnStk).phase == TouchPhase.Canceled) || Input.touches.Length == 0) {
		touchedStick=false;
	}


	if (touchedStick){
			Vector2 touchPos = Input.touches[fingerOnStk].position;
			
			// Atan gives only -90 to 90 degrees, and GetFullAngleFromQuadrant uses the touch side
			// to widen the range. A vertical touch divides by zero in float, giving infinity and
			// an Atan of ±90.
			stickAngle = (int)( Mathf.Rad2Deg * Mathf.Atan( (touchPos.y - centerStk.y) /(touchPos.x - centerStk.x)));


			stickAngle = GameMath.GetFullAngleFromQuadrant(stickAngle, (int)touchPos.x, (int)touchPos.y, (int)centerStk.x, (int)centerStk.y);
			stickDistanceFromOrigin = GameMath.getDistance((int)centerStk.x,(int)centerStk.y,(int)touchPos.x,(int)touchPos.y);

			// Example: a 200-pixel base gives a 50-pixel limit, so a touch 80 pixels away counts
			// as 50.
			if(stickDistanceFromOrigin>stickMaxDistance)
				stickDistanceFromOrigin=stickMaxDistance;
	}



	if(!touchedStick){
		// A released knob returns at 50 × 10 = 500 pixels per second; at 0.02 s per frame, 40
		// becomes 30. Within the 2-pixel dead zone it snaps to 0.
		if(stickDistanceFromOrigin>deadZoneradio){//makes the stick back with incrementing distance
			stickDistanceFromOrigin-=(int)(returnSpeed*Time.deltaTime*DELTA_T_MULTIPLIER);
		}else{
			stickDistanceFromOrigin=0;
		}
	}


	stickAngle=GameMath.GetCarAngleFromAngle(stickAngle);


	 // The knob sits at the base's corner, offset by distance and angle in polar form.
	 newpos = new Vector2(StickBackButton.pixelInset.x + stickDistanceFromOrigin * Mathf.Cos(Mathf.Deg2Rad*stickAngle),
	  StickBackButton.pixelInset.y + stickDistanceFromOrigin * Mathf.Sin(Mathf.Deg2Rad*stickAngle));
	Rect pos= new Rect(
		newpos.x,
		newpos.y,
		StickButton.pixelInset.width,
		StickButton.pixelInset.height
		);
	StickButton.pixelInset=pos;

		// Steering takes the shorter way round. A difference in (0,180] or below -180 gives 1;
		// otherwise 2. Example: stick 30, car 350 gives -320, so 1; stick 350, car 30 gives 320,
		// so 2.
		if(stickAngle !=plAngle && touchedStick){
			if(stickAngle - plAngle > 0 && stickAngle - plAngle <=180){//when crossing from 360 to 000
					keySteer=1;
			}
			if(stickAngle - plAngle > 180  && stickAngle - plAngle <=360){
					keySteer=2;
			}
			if(stickAngle - plAngle >= -180 && stickAngle - plAngle < 0 ){
					keySteer=2;
			}
			if(stickAngle - plAngle< -180  && stickAngle - plAngle >=-360){
					keySteer=1;
			}
		}
	}





	//after finish game, leave garage,change colors,  and at sound of the traffic light, cars are going back to grid
	void DriveCarsOutsideGarage() {
		// Runs every frame in the doorOpened state; each car moves only the racing ones and the
		// player out.
		for (var i1 = 0; i1 < opQuantity; i1++) {
			opCar[i1].GetComponent<Car>().MoveCarsOutsideGarage();//door1
		}
		plCar.GetComponent<Car>().MoveCarsOutsideGarage();




	}






	/// <summary>
	/// Runs once: places each car near its grid slot, 5 cells away, then moves the transition to
	/// gridAnimation.
	/// </summary>
	void PositionCarsNearGrid() {
		var cellDistToGrid = 5;
		for (var i1 = 0; i1 < opQuantity; i1++) {
			opCar[i1].GetComponent<Car>().LocateNearGrid(i1, gridPos, gridOffset, cellDistToGrid);
		}
		plCar.GetComponent<Car>().LocateNearGrid(opQuantity, gridPos, gridOffset, cellDistToGrid);

		MainMenu.transitionState = TransitionAnimState.gridAnimation;
	}
	/// <summary>
	/// Moves each car toward its slot every frame. When all opQuantity + 1 cars are exactly on
	/// their slot x, the race is marked ready and the garage door is set to height 0.
	/// </summary>
	void DriveCarsToGrid() {
		var gridMove = 5;
		int carsOnGrid = 0;




		//so when cars are at grid, camera changes and general animation too
		MainCamera.firstGridPosition = new Vector3(gridPos[0][0],0,gridPos[0][1]);

		//cars are sent to their grid positions
		for (var i3 = 0; i3 < opQuantity; i3++) {
				opCar[i3].GetComponent<Car>().MoveToGrid(i3, gridPos, gridOffset, gridMove);
			// Arrival is judged by exact equality with the slot x plus gridOffset.x.
			if (opCar[i3].GetComponent<Car>().carX == gridPos[i3][0] + gridOffset.x) {
					carsOnGrid++;
			}
		}
		plCar.GetComponent<Car>().MoveToGrid(opQuantity, gridPos, gridOffset, gridMove);
		if (plCar.GetComponent<Car>().carX == gridPos[opQuantity][0] + gridOffset.x) {
				carsOnGrid++;
		}

		if (carsOnGrid == opQuantity+1) {
			MainMenu.transitionState = TransitionAnimState.readyToRace;
			GameObject garageDoor = GameObject.Find("GarageDoor");
			garageDoor.transform.position = new Vector3(garageDoor.transform.position.x, 0,garageDoor.transform.position.z);
		}




	}
	/// <summary>
	/// Counts frames until a second has passed, then stores the count and subtracts one second,
	/// keeping the remainder for the next count.
	/// </summary>
	void FPSUpdate() {
	    fpsSecCount+=Time.deltaTime;
	    if ( fpsSecCount < 1.0f ) 
	        fpsFrames++;
	    if ( fpsSecCount >= 1.0f ) {
	      fps = fpsFrames;
	      fpsFrames = 0;
	      fpsSecCount--;
	  }
	}

	/// <summary>
	/// Counts opponents already on a later lap than the player's lap before this lap change.
	/// Example: the player finishes lap 3 (carLap 3) while one opponent is on lap 4, giving 2.
	/// </summary>
	sbyte GetRacePosition() {

		sbyte curOldRacePos = 1;
			for (var i2 = 0; i2 < opQuantity; i2++) {
					if (opCar[i2].GetComponent<Car>().getLap() > carLap) {//ahead
						curOldRacePos++;
					}
			}
			return curOldRacePos;
	}



	/// <summary>
	/// Sets the inset width to aspect × screenWidth × percent / 100 and the inset height to
	/// screenWidth × percent / 100, which keeps the shape. Example: 1000-pixel screen, 12%, 200×100
	/// button: 240×120.
	/// </summary>
	public static void ButtonResizer(GUITexture button, byte screenWidthPercent){
	float aspectRatio=button.pixelInset.width/button.pixelInset.height;

	float newButtonWidth=Screen.width*(screenWidthPercent/100.0f);

	float newButtonHeight=aspectRatio*newButtonWidth;

	button.pixelInset=new Rect(button.pixelInset.x,button.pixelInset.y,newButtonHeight,newButtonWidth);
	}





	//=================================================================================================
	void OnGUI() {
			//clears overlap from past states
			upperLTxt.text = upperRTxt.text = lowerLTxt.text = centerBigTxt.text = centerSmallTxt.text="";


	// OnGUI can run several times per frame, and every call clears the texts and lowers printTime
	// again. In editor mode only the HUD textures are hidden.
	if(Map.editorActive){
		guiLap.enabled=guiBest.enabled=guiTime.enabled=guiPos.enabled=false;
	}else{

	if(!MainMenu.releaseBuild)
	GUI.Label(new Rect(10, 10, 500, 500), fps.ToString());

			// Text appears only while a race is set up and the transition is in readyToRace.
			if (!inMenu && initFinished && MainMenu.transitionState == TransitionAnimState.readyToRace) {//if this is false, race is off

				if (!finished) {

						if (mode != 4 && carLap <= lapQuantity) {

							// Times print as parts [2]'[1]"[0], with the current lap over the
							// best.
							upperLTxt.text = lapTime[carLap - 1][2]+"'"+lapTime[carLap-1][1]+"\""+lapTime[carLap-1][0] + "\n" + bestTime[2]+"'"+bestTime[1]+"\""+bestTime[0];
							upperRTxt.text = carLap+"/"+lapQuantity;

							if (mode == 0 || mode == 1) {
								upperRTxt.text = upperRTxt.text+"\n"+realTimePos+"/"+(opQuantity+1);
							}
						}else{

							// Overtake mode shows the current player's total instead of times.
							if(playerNum==0){
							upperLTxt.text = p1TotalOverTk.ToString();
							}else{
							upperLTxt.text = p2TotalOverTk.ToString();
							}

							upperRTxt.text = carLap+"/"+lapQuantity;
						}

							if(printTime>0){
								if(mode==2||mode==3){
							if (recordThisLap) {
								lowerLTxt.text = "NEW RECORD!";
														}
									}
								// Example: 3 gives "+3 Overtakes", -1 gives "-1 Overtake", 0 gives
								// "0 Overtakes".
								if( mode==4){

									if (showOverTk > 0) {
									lowerLTxt.text += "+";
									}

									lowerLTxt.text += showOverTk;
									lowerLTxt.text += " Overtake";
									if (GameMath.abs(showOverTk) != 1) {
									lowerLTxt.text += "s";
									}

								}
							}

				}
				//end not finished


				//first part of finished
				if (finished) {
					//when reset status bar appears
					if (printTime == 0) {
						// The first finish call turns a zero timer into 400, about four seconds.
						printTime = 400;
					}
					if (printTime > 1 && mode != 4) {
						// At finish carLap is lapQuantity + 1, so index carLap - 2 is the final
						// lap.
						if (carLap > 1) {
							upperLTxt.text += lapTime[carLap - 1 - 1][2]+"'"+lapTime[carLap-1 - 1][1]+"\""+lapTime[carLap-1 - 1][0];
						}
						upperLTxt.text += "\n"+bestTime[2]+"'"+bestTime[1]+"\""+bestTime[0];
					}

					//and the center printings

						if (mode == 0 || mode == 1) {
						// Positions beyond 6 leave the center text empty.
						switch (racePos) {
							case 1:
							centerBigTxt.text = "FIRST";
							break;
							case 2:
							centerBigTxt.text = "SECOND";
							break;
							case 3:
							centerBigTxt.text = "THIRD";
							break;
							case 4:
							centerBigTxt.text = "FOURTH";
							break;
							case 5:
							centerBigTxt.text = "FIFTH";
							break;
							case 6:
							centerBigTxt.text = "SIXTH";
							break;
						}

							if (mode==1) {

									if(newRecord){
										centerSmallTxt.text="NEW RACE UNLOCKED!";
									}
									if(recordAttemptFailed){
										centerSmallTxt.text = "TRY AGAIN";
									}
								}
					}
					if (mode == 2) {
						centerBigTxt.text +=bestTime[2]+"'"+bestTime[1]+"\""+bestTime[0];
						if(newRecord){
							centerSmallTxt.text = "NEW RECORD!";
						}
					}
				
					if (mode == 3) {

						// Holding the record asks the other player to start; otherwise the player
						// not currently marked by playerNum wins.
						if (racePos == 1) {
							centerBigTxt.text = "NEW RECORD!";

						}else{
							if(playerNum==0){
							centerBigTxt.text = "P2 WINS!";
							}else{
							centerBigTxt.text = "P1 WINS!";
							}
						}
	                    //this enables  m2p to show best lap & procedure
						centerSmallTxt.text = "Best:"+bestTime[2]+"'"+bestTime[1]+"\""+bestTime[0];
						if(racePos==1){
							if(playerNum==0){
							centerSmallTxt.text = "P2 TOUCH TO START";
							}else{
							centerSmallTxt.text = "P1 TOUCH TO START";
							}
						}

					}
					if(mode==4){
						if(playerNum==0){
						centerBigTxt.text="P1 FINISH";
						centerSmallTxt.text="P1 Score: "+p1TotalOverTk;
						centerSmallTxt.text+="\nP2 TOUCH TO START";
						}
						// After the second run the totals are compared; equal totals are a draw.
						if(playerNum==1){
								if(p1TotalOverTk>p2TotalOverTk){
								centerBigTxt.text="P1 WINS!";
								}else if(p1TotalOverTk==p2TotalOverTk){
								centerBigTxt.text="DRAW GAME";
								}else{
								centerBigTxt.text="P2 WINS!";
								}
								centerSmallTxt.text="P1 Score:"+p1TotalOverTk;
								centerSmallTxt.text+="\nP2 Score:"+p2TotalOverTk;
						}
					}
				}//end first part of finished

			//print messages
			if (printTime > 0){
					// About 100 per second while above 0.
					printTime-=(short)(10*Time.deltaTime*DELTA_T_MULTIPLIER);
			}

			if (pauseApl) {
				// The pause label replaces whatever center text was set above.
				centerBigTxt.text = "PAUSE!";
			}
			}//not in menu &not initnRace
	}

	}//quit guitextes for editor

}

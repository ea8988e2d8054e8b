using UnityEngine;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;
 
//YOU NEED TO ADD Facebook Reference to the project +
 
 
public class MainMenu : MonoBehaviour {	
	public static bool freeVersion = true; //free and un-free version modified manually on this flag
	public static bool releaseBuild = true; //internal flag for ads (for testing, when false ads are disabled)
	public static int bannerMaxHeight = 90;
	//for interstitial:
	public static int interstitialChance = 80; //80% chance for interstitial ad to show up	
	
	public Vector3 freeVerTitlePosition;
	public int scrnChangeStartTime;
	private int scrnChangeTime;
	public Texture redBackTex;
	public Texture whiteBackTex;
	private bool leaderboardLocal = true; //local leaderboard flag
	public static bool adEnabled; //is ad being displayed flag
	
	public static bool soundOn = true; //sound on flag
	public static bool digitalOn = true; //steer digital flag
	public static bool firstTime = true; //first time race flag
	public static TransitionAnimState transitionState = TransitionAnimState.readyToRace; //keeps track of the transition states
	
	public static sbyte[][][] challengeResult; //number of race won at Challenge mode
	public static sbyte[][][] bestLap; //best lap time (TIME RACE mode) per track, class and league
	public static bool[][] bestLapSent; //flag to keep track of which bestLap the player has already send, per kart class and track
	public static sbyte[][] challengeProgression; //keeps track on which track is next to play on Challenge mode, for each league and kart class
	public static sbyte[][] leagueList; //every row is a league where every int is a different track
	
	private bool exitMenu; //flag to exit menu
	public static bool exitGame; //flag to exit game
	
	public static bool nextChallenge;//debug, advance to next challenge race
	
	
	//OPTIONS MENU VARS
	private sbyte menuOption; //keeps track of menu option
	private sbyte menuScreen; //keeps track of menu screen
	private sbyte optQuantity;
	public sbyte carType;
	public sbyte lapQuantity;
	public sbyte opQuantity;
	public sbyte trackSelected;
	public sbyte leagueSelected;
	public sbyte mode;
	public sbyte trackInsideLeague;
	public static sbyte totalTrackQty;
	
	public static bool analogOn; //steer analog flag	
	public static bool arrowsAtSidesOn; //steer arrows flag
	public static bool assistedSteerOn; //assisted steering flag
	private bool leftKey,  rightKey, upKey, downKey, fireKey, keyHold; //manual input flags
	private string title; //title to draw
	private string sb;
	private string[] menuText; 
	private string[] trackNames;
	private sbyte[] menuElement; 
	private bool[] selectableOpt;		
	private sbyte prevScreen = 0; //keeps track of previous screen
	public TextMesh[] menuTxts; //menu text prefabs
	public GameObject[] menuLArrows, menuRArrows; //menu arrow prefabs
	public GameObject menuUpArrrow, menuDownArrrow;
	public TextMesh scrollingTxt; //scrolling text prefab
	public int maxCharsScrlTxt; //max string chars in scrolling message
	public int spdScrlTxt; //scrolling message speed
	private float timeCountScrlTxt; //counter for message scrolling
	private int startCharScrlTxt; //start char reference for scrolling text
	private int screenPrevFrameScrltxt; //keeps track of the previous screen id, for text massage erasure
	public int lineSpacing; //how spaced are the menu options
	public Material font1Solid, font1Semitrans; //materials for the button text prefabs
	public AudioSource[] menuSounds; //sounds array
	public AudioSource menuMusic; //main menu music
	
	
	//ONLINE LEADERBOARDS VARS
	private string[] leaderBoardListNames; //stores the top X names for relative track and kart class
	public int leaderBoardListNameLength; //max length for names (adds blank spaces as necessary)
	private int[][] leaderBoardListTimes; //stores the top X lap times for relative track and kart class
	private int leaderBoardStartIndex; //keeps track of the first name to show (to be able to display a limited amount)
	public int leaderBoardRows; //amount of names to show
	
	public static bool FBIsInit; //True if the SDK has been successfully initialized.
	private string[] FBMyFriendList; //string array with my friends id
	private string FBMyFirstName = "Unknown"; //place holder for player first name
	private string FBMyLastName = "Player"; //place holder for player last name
	private string FBMyUserID = "1"; //place holder for FB unique user id
	private WWW DBwww, wwwFBFriends; //www object to establish connection and send and receive data to DB
	private bool wwwFBFriendsInit;//flag for www Initialization
	private bool FBMyFriendListDone; //flag keeps track of first time receive the friend list from FB
	private bool DBSendStart, DBSendDone; //send time to DB flags
	private bool DBGetStart, DBGetDone; //receive time from DB flags
	private string[][] DBGetInfo; //string array with data received from DB
	
	public string hashKey; //for DB communication
	public string dbPostURL; //for DB communication
	public string dbGetURL; //for DB communication
	
	private int errorID; //Internet error ID
	public string[] errorMessages; //Internet error messages
	
	private void Start () {
		
		Application.targetFrameRate = 25; //frame rate affects overall game difficulty!
		//DEFAULT leagueList[x][y], x is league index, y is track index
		leagueList = new sbyte[1][]; //here so we do not have to hardcode variables every time we change leagues
		leagueList[0] = new sbyte[6];
		for (sbyte i = 0; i < leagueList[0].Length; i++){
			leagueList[0][i] = i;
		}
		
		totalTrackQty = (sbyte)(leagueList[leagueList.Length-1][leagueList[leagueList.Length-1].Length-1]+1);//not zero based!
		
		//menu button array init
		menuElement = new sbyte[10];
		
		//menu text init
		menuText = new string[100];//temporal
		
		//track (league) names array init
		trackNames = new string[7]; //temporal, should be totalTrackQty
		
		//Selectable options array init
		selectableOpt = new bool[100];	
		
		//Challenge mode results array init
		if (challengeResult == null){			
			challengeResult =  new sbyte[leagueList.Length][][];//league quantity
			for(int a = 0; a < leagueList.Length; a++){
				challengeResult[a] = new sbyte[2][];//kart classes
				for(int b = 0; b < challengeResult[a].Length; b++){
					challengeResult[a][b] = new sbyte[leagueList[a].Length]; //total tracks
				}
			}
		}
		
		//Time Trial best lap results array init
		if (bestLap == null){
			bestLap = new sbyte[3][][]; //Time Trial per track best lap time (3 different arrays represent minutes, seconds and tenth of seconds)
			for(int a = 0; a < bestLap.Length; a++){
				bestLap[a] = new sbyte[2][];
				for(int b = 0; b < bestLap[a].Length; b++){
					bestLap[a][b] = new sbyte[trackNames.Length]; //it has to be set to the max tracks in the game (max track quantity in 1 league)
				}
			}
		}
		
		//Challenge mode progressions array init
		if(challengeProgression == null){
			challengeProgression = new sbyte[leagueList.Length][];
			for (int a = 0; a < leagueList.Length; a++){
				challengeProgression[a] = new sbyte[2];//number of tracks in this league, first kart class, last kart class
			}
		}
		
		//Time Trial best lap DB submission array init
		if (bestLapSent == null){
			bestLapSent = new bool[2][];//kart classes
			for(int a = 0; a < bestLapSent.Length; a++){
				bestLapSent[a] = new bool[trackNames.Length];
			}
		}
		
		
		//Selectable menu options init
		for (int i = 0; i < 40; i++){//temporal
			if (i != 12 && i !=17 && (i < 25 || i > 28)){//12, Best time: Cant pass, if Class: A cant be pass, LBs disabled
				selectableOpt[i] = true;
			}else{
				selectableOpt[i] = false; 
			}
		}
		
		//Names of the leagues@tracks (temporalª)
		trackNames[0] = "Track: Indy";
		trackNames[1] = "Track: The Eight";
		trackNames[2] = "Track: Spiral Raceway";
		trackNames[3] = "Track: Regional Circuit";
		trackNames[4] = "Track: Forest Lake";
		trackNames[5] = "Track: Avenue City";
		
		//initialization of all strings to display on the menu + scrolling
		menuText[0] = "Exit";
		menuText[1] = "<Back";
		menuText[2] = "Single Player";
		menuText[4] = "Options";
		menuText[5] = "Controls";
		menuText[6] = "About";
		menuText[7] = "Challenge Mode";
		menuText[8] = "Custom Race";
		menuText[9] = "Time Trial";
		menuText[11] = "Class: ";
		menuText[12] = "Best Result: ";
		menuText[13] = "Start!";
		menuText[14] = "Opponents: ";
		menuText[15] = "Laps: ";
		menuText[16] = "Start!";
		menuText[17] = "Best Time: ";
		menuText[18] = "Start!";
		menuText[19] = "Time Race";
		menuText[20] = "Overtake Race";
		menuText[21] = "Start!";
		menuText[22] = "Start!";
		menuText[23] = "Sound: ";
		menuText[24] = "Control: ";
		menuText[25] = "Erase saved data";
		menuText[26] = "Are you sure?";
		menuText[27] = "Yes";
		menuText[28] = "No";
		menuText[29] = "Regional Showdown";
		menuText[30] = "#Coming Soon#";
		menuText[31] = "B Class"; //DEBUG ugly - displays unselected type
		menuText[32] = "A Class"; //DEBUG ugly - displays unselected type
		menuText[34] = "<< Challenge Mode: Finish in first position to unlock a new race. Custom Race: Single race with custom settings. Time Trial: Beat your best lap time >>";
		menuText[35] = "<< Please select a league to compete >>";
		menuText[36] = "<< Select a kart class >>";
		menuText[37] = "<< Select a track and touch over Start! >>";
		menuText[38] = "<< Setup your Custom Race settings and touch over Start! >>";
		menuText[39] = "<< Setup your Time Trial settings and touch over Start! >>";
		menuText[40] = "<< Time Race: Play to get the best time against a friend. Overtake Race: The player who overtakes most cars wins >>";
		menuText[41] = "<< Setup Time Race settings and touch over Start! >>";
		menuText[42] = "<< Setup Overtake Race settings and touch over Start! >>";
		menuText[43] = "<< Sound: Enable or disable sounds and music. Control: Choose between digital, analog or side arrows controller type. Guided Steer: Automated CPU steering until player input >>";
		menuText[44] = "Guided Steer: ";
		menuText[45] = "GD/Code/3D/Sounds:";
		menuText[46] = "Alex Marlow";
		menuText[47] = "2D Art/Textures:";
		menuText[48] = "Sam Marlow";
		menuText[49] = "Next";		
		menuText[50] = "";		
		menuText[51] = "Music:";
		menuText[52] = "Robin Keller";
		menuText[53] = "Thanks for playing!";
		menuText[54] = "<< Special Thanks: Dean, Helen, Andy, Carl, Sunny, Jules, Lena, Dina, friends & testers, Unity Community >>";
		menuText[55] = "Online Leaderboards";
		menuText[56] = "Leaderboard: ";
		menuText[57] = "See times";
		menuText[59] = "Login to FB...";
		menuText[60] = "Connecting to LB...";
		menuText[61] = "Submit best: ";
		menuText[62] = "Sending data...";
		menuText[63] = "Facebook logout";
		menuText[64] = "This section requires\nFacebook user\nauthentication";
		menuText[65] = "Continue";
		menuText[66] = "<< Select a class and track to submit or see the best Time Trial results. \"Friends\" Leaderboard allows you to compare your times with your Facebook friend list. \"All\" Leaderboard allows you to compare your times with all players around the world >>";
		menuText[67] = "GET READY";
		menuText[68] = "GO!";
		
		if (freeVersion == true){
			menuText[3] = "#Local MultiPlayer#"; //local multiplayer in reserved version
			menuText[33] = "<< Please touch over an option from the main menu screen. Local Multiplayer mode available in Plus version only >>";
		}else{
			menuText[3] = "Local MultiPlayer";
			menuText[33] = "<< Please touch over an option from the main menu screen >>";
		}
		
		//if no Save Data exists, create it
		if (!PlayerPrefs.HasKey("Header")){
			CreateSaveData();
		}else{
			//if not, load variables from Save Data
			challengeProgression[0][0] = (sbyte)PlayerPrefs.GetInt("challengeProgression[0][0]");
			challengeProgression[0][1] = (sbyte)PlayerPrefs.GetInt("challengeProgression[0][1]");
						
			for(int a = 0; a < challengeResult.Length; a++){
				for(int b = 0; b < challengeResult[a].Length; b++){
					for(int c = 0; c < challengeResult[a][b].Length; c++){
						challengeResult[a][b][c] = (sbyte)PlayerPrefs.GetInt("challengeResult["+a+"]["+b+"]["+c+"]");
					}
				}
			}
					
			for(int a = 0; a < bestLap.Length; a++){
				for(int b = 0; b < bestLap[a].Length; b++){
					for(int c = 0; c < bestLap[a][b].Length; c++){
						bestLap[a][b][c] = (sbyte)PlayerPrefs.GetInt("bestLap["+a+"]["+b+"]["+c+"]");
					}
				}
			}
			
			for(int a = 0; a < bestLapSent.Length; a++){
				for(int b = 0; b < bestLapSent[a].Length; b++){
					bestLapSent[a][b] = System.Convert.ToBoolean(PlayerPrefs.GetInt("bestLapSent["+a+"]["+b+"]"));
				}
			}
			
			if (PlayerPrefs.GetString("soundOn") == "f"){
				soundOn = false;
				AudioListener.volume = 0;
			}
			
			if (PlayerPrefs.GetString("analogOn") == "f" && PlayerPrefs.GetString("arrowsAtSidesOn") == "f"){
				digitalOn = true;
			}
			
			if (PlayerPrefs.GetString("analogOn") == "t"){
				analogOn = true;
				digitalOn = false;
				arrowsAtSidesOn = false;
			}
			
			if (PlayerPrefs.GetString("arrowsAtSidesOn") == "t"){
				arrowsAtSidesOn = true;
				analogOn = false;
				digitalOn = false;
			}
			
			if (PlayerPrefs.GetString("assistedSteerOn") == "t"){
				assistedSteerOn = true;
			}
			
		}
		
		Init();
	}
	
	public void Init (){
		exitMenu = false;
		exitGame = false;//for now, we want the exit demo option to be greyed
		menuOption = 0; //start at top option
		menuScreen = 0; //start at main menu
		lapQuantity = 1;
		opQuantity = 0;
		keyHold = true;
		
		
		//grab Race.cs and waits for all possible objects due to start is called before Race.cs	
		GameObject race = GameObject.Find ("Race");
		
		race.GetComponent<Race>().guiTime.enabled = 
		race.GetComponent<Race>().guiOvertk.enabled = 
		race.GetComponent<Race>().guiPos.enabled = 
		race.GetComponent<Race>().guiLap.enabled = 
		race.GetComponent<Race>().guiBest.enabled = 
		race.GetComponent<Race>().StickButton.enabled =
		race.GetComponent<Race>().StickBackButton.enabled = 
		race.GetComponent<Race>().LeftButton.enabled = 
		race.GetComponent<Race>().RightButton.enabled = 
		race.GetComponent<Race>().BButtonClone.enabled =
		race.GetComponent<Race>().BButton.enabled =
		race.GetComponent<Race>().AButton.enabled = 
		race.GetComponent<Race>().NextButton.enabled =
		race.GetComponent<Race>().RetryButton.enabled = 
		race.GetComponent<Race>().ReturnButton.enabled = 
		race.GetComponent<Race>().ResumeButton.enabled = 
		race.GetComponent<Race>().PauseButton.enabled = false;
	}
	
	public void Update(){
		//show banner ad while we are in the main menu
		if(freeVersion == true && releaseBuild == true && Race.inMenu == true && transitionState == TransitionAnimState.readyToRace && MainCamera.showingLogos == false && adEnabled == false){
			StartBannerAd();
		}
		
		//DEBUG advance to next challenge mode race
		if (nextChallenge == true){
			//change display
			menuTxts[0].text = menuText[67];
			if(MainCamera.inMenuZone == true){
				if(Race.initFinished == false){	
					//we cannot wait until the karts stop because Race.cs is not been run yet
					Vector3 vel = Camera.main.velocity;
					if (Mathf.Abs (vel.x) < 1.0f){
						nextChallenge = false;
						exitGame = false;
						if (trackInsideLeague < leagueList[leagueSelected].Length-1){
							trackInsideLeague++;				
						}else{
							if (carType == 0){
							carType++;
							trackInsideLeague = 0;
							}else if(leagueSelected < leagueList.Length-1){
								leagueSelected++;
								trackInsideLeague = 0;
							}
						}
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						lapQuantity = 4;
						opQuantity = 5;
						exitMenu = true;
					}
				}
			}
		}
		
		
		//if we are in main menu, music is off and kart dont have control over the car (car wont move)
		if(Race.inMenu == true && transitionState == TransitionAnimState.readyToRace && MainCamera.camState != CamStates.inCompLogo && menuMusic.isPlaying == false){
			menuMusic.volume = 1;
			menuMusic.Play ();
		}
		
		//fades music and fades lights until music stops, during grid prep
		if(transitionState == TransitionAnimState.gridAnimation && menuMusic.isPlaying == true){
			menuMusic.volume-=Time.deltaTime;
			if(menuMusic.volume <= 0){
				menuMusic.Stop ();
			}
		}
		
		for(int i = 0; i < menuTxts.Length; i++){
			if(nextChallenge == false){
				menuTxts[i].text = ""; //erase previous message
			}
			if (i < menuTxts.Length-1){
				menuLArrows[i].renderer.enabled = false; //erase previous arrows
				menuRArrows[i].renderer.enabled = false; 
				menuLArrows[i].collider.enabled = false; //and disables mouse collision
				menuRArrows[i].collider.enabled = false; 
			}
			
			if(menuTxts[i].transform.FindChild("OptBack") != null && menuTxts[i].transform.FindChild("OptBack").renderer != null){
				menuTxts[i].transform.FindChild("OptBack").renderer.enabled = false;
			}
		}
		
		menuDownArrrow.renderer.enabled = menuUpArrrow.renderer.enabled = false;
		menuDownArrrow.collider.enabled = menuUpArrrow.collider.enabled = false;
		
		//disable ad if we left this screen
		if(freeVersion == true && releaseBuild == true){
			if(adEnabled == true && transitionState == TransitionAnimState.kartsOutsideGarage){
				FinishBannerAd();
			}
		}
		
		//Display GO message at the begining of the race
		if (Race.inMenu == false && MainCamera.camState == CamStates.inMenu){
			menuTxts[0].text = menuText[68];
		}
		
		
		if(Race.inMenu == false){
			return; //exits here if we are not in the main menu
		}
		
		CheckInput();
		
		if(exitMenu == false && nextChallenge == false){
			
			//MOVING UP/DOWN - scroll thru menu options
			if(upKey == true && menuOption > 0 && menuScreen != 18){//18 - LBarSeeTimes - upper/lower limit check is neccesary, because we are using arrows now
				for(sbyte i = (sbyte)(menuOption-1); i >= 0; i--){//cant just go back 1 space due to greyed out menu options might exist
					if(selectableOpt[menuElement[i]] == true){
						menuOption = i;
						break;
					}
				}
			}
			if(downKey == true && menuOption < optQuantity && menuScreen != 18){
				for(sbyte i = (sbyte)(menuOption+1); i <= optQuantity; i++){//cant just go forward 1 space due to greyed out menu options might exist
					if(selectableOpt[menuElement[i]] == true){
						menuOption = i;
						break;
					}
				}
			}
			
			if (upKey == false && downKey == false && leftKey == false && rightKey == false && fireKey == false){
				if (keyHold == true){
					keyHold = false;
				}
			}
			
			//MAIN OPTION MENU
			if(fireKey == true && keyHold == false){
				
				switch(menuElement[menuOption]){
					
					case 0 : //Exit
						exitMenu = true;
						exitGame = true;	
						menuSounds[2].Play ();
						break;
						
					case 1 : //Back to main menu
						keyHold =  true;
						menuOption = 0;
						menuScreen = prevScreen;						
						menuSounds[2].Play ();
						errorID = 0;
						break;
						
					case 2 : //Single player > Quick start / track select
						keyHold =  true;
						menuOption = 0;
						menuScreen = 1;
						menuSounds[0].Play ();
						break;
						
					case 3 : //Multiplayer > 1v1 / 2v2
						keyHold =  true;
						if(freeVersion == true){
							menuSounds[3].Play (); //no multiplayer in free version!
						}else{
							menuOption = 0;
							menuScreen = 5;
							menuSounds[0].Play ();
						}
						break;	
						
					case 4 : //Options menu
						keyHold =  true;
						menuOption = 0;
						menuScreen = 8;
						menuSounds[0].Play ();
						break;	
						
					case 6 : //Go to About menu
						keyHold =  true;
						menuOption = 0;
						menuScreen = 10;						
						menuSounds[0].Play ();
						break;	
					
					//SINGLE PLAYER	
					case 7 : //Challenge >> track select
						keyHold =  true;
						mode = 1;
						menuOption = 0;
						menuScreen = 11;
						menuSounds[0].Play ();
						break;
						
					case 8 : //Custom >> track select
						keyHold =  true;
						mode = 0;//custom race
						menuOption = 0;
						menuScreen = 3; //move to Custom Race
						opQuantity = 5;//for custom race
						lapQuantity = 5;
						leagueSelected = 0;
						carType = 0;
						trackInsideLeague = 0;
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						menuSounds[0].Play ();
						break;
						
					case 9 : //Time trial >> track select
						keyHold =  true;
						mode = 2; //time trial
						menuOption = 0;
						menuScreen = 4;
						lapQuantity = 5;
						leagueSelected = 0;	
						carType = 0;
						trackInsideLeague = 0;	
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						menuSounds[0].Play ();
						break;
						
					case 13 : //Challenge Mode > Play
						if (challengeProgression[leagueSelected][carType] >= trackInsideLeague){
							exitGame = false;
							exitMenu = true;//start/exit race
							lapQuantity = 4;
							opQuantity = 5;
						menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}
						break;
						
					case 16 : //Custom Race > Play
						if (challengeProgression[leagueSelected][carType] >= trackInsideLeague){
							exitGame = false;
							exitMenu = true;//start/exit race
						menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}
						break;
						
					case 18 : //Time Trial > Play
						if (challengeProgression[leagueSelected][carType] >= trackInsideLeague){
							exitGame = false;
							exitMenu = true;//start/exit race
							opQuantity = 0;
						menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}
						break;
						
					//MULTI PLAYER	
					case 19 : //Time Race >> track select
						keyHold =  true;
						mode = 3;
						menuOption = 0;
						menuScreen = 6;
						lapQuantity = 5;
						leagueSelected = 0;	
						carType = 0;
						trackInsideLeague = 0;	
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						menuSounds[0].Play ();
						break;
						
					case 20 : //Overtakes >> track select
						keyHold =  true;
						mode = 4;
						menuOption = 0;
						menuScreen = 7;
						opQuantity = 5;
						lapQuantity = 5;
						leagueSelected = 0;
						carType = 0;
						trackInsideLeague = 0;
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						menuSounds[0].Play ();
						break;
						
					case 21 : //VS Time Race > Play
						if (challengeProgression[leagueSelected][carType] >= trackInsideLeague){
							exitGame = false;
							exitMenu = true;//start/exit race
							opQuantity = 0;
						menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}
						break;
						
					case 22 : //VS Overtakes > Play
						if (challengeProgression[leagueSelected][carType] >= trackInsideLeague){
							exitGame = false;
							exitMenu = true;//start/exit race
						menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}						
						break;
						
					//OPTIONS
					case 25 : //erase save data	
						keyHold =  true;
						menuOption = 0;
						menuScreen = 13; //move to Erase Data
						menuSounds[0].Play ();
						
						//change button texture while this panels shows up
						menuTxts[2].GetComponentInChildren<HS_PressedButton>().ChangeIdleTex(redBackTex);
						break;
					
					case 27 : //Erase saved data >> YES
						keyHold =  true;
						menuSounds[0].Play ();
						PlayerPrefs.DeleteAll();
						CreateSaveData();
						
						//revert change button texture
						menuTxts[2].GetComponentInChildren<HS_PressedButton>().ChangeIdleTex(whiteBackTex);
						
						menuScreen = prevScreen;//return to options menu
						menuOption = 0;
						break;
			
					case 28 : //Erase saved data >> NO
						keyHold =  true;
						menuSounds[2].Play ();
						
						//revert change button texture
						menuTxts[2].GetComponentInChildren<HS_PressedButton>().ChangeIdleTex(whiteBackTex);
						
						menuScreen = prevScreen;//return to options menu
						menuOption = 0;
						break;
						
					//"ABOUT" Menu
					case 49 : //Next
						keyHold =  true;
							menuScreen = 14;
						menuSounds[0].Play ();
						break;
						
					//VS Leaderboards
					case 29 : //Regional showdowns
						keyHold =  true;
						leagueSelected = 0;
						menuOption = 0;
						menuScreen = 12; //move to class select
						menuSounds[0].Play ();
						break;
						
					case 31 : //B class
						keyHold =  true;
						menuOption = 0;
						carType = 0;
						if (challengeProgression[leagueSelected][carType] != leagueList[leagueSelected].Length){//Dirty
							trackInsideLeague = challengeProgression[leagueSelected][carType];
							trackSelected = leagueList[leagueSelected][trackInsideLeague];
						}else{
							trackSelected = leagueList[leagueSelected][trackInsideLeague];
							trackInsideLeague = 0;
						}
						trackSelected = leagueList[leagueSelected][trackInsideLeague];
						menuScreen = 2;
						menuSounds[0].Play ();
						break;
						
					case 32 : //A class
						keyHold =  true;//challengeProgression values: -1 locked, 0 first track left to do, tracks qty all tracks done
						if (challengeProgression[leagueSelected][1] != -1){//if this class is unlocked
							menuOption = 0;
							carType = 1;
							if (challengeProgression[leagueSelected][carType] != leagueList[leagueSelected].Length){//if this class is not done for this league
								trackInsideLeague = challengeProgression[leagueSelected][carType];
								trackSelected = leagueList[leagueSelected][trackInsideLeague];
							}else{
								trackInsideLeague = 0;
								trackSelected = leagueList[leagueSelected][trackInsideLeague];
							}
							menuScreen = 2;
							menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();
						}
						break;
						
					case 30 : //Empty leagues
						menuSounds[3].Play ();
						break;
						
						
					//OPTIONAL ============	
					//ONLINE LEADERBOARDS
					case 55 : //go to online leaderboards menu
						keyHold = true;
						menuSounds[0].Play ();
						menuScreen = 20;//login
						errorID = 0;
						
						if (!FBIsInit){
							FB.Init(FBOnInitComplete, FBOnHideUnity);
						}
						break;					
					case 57 : //see times button
						keyHold = true;
						DBGetStart = false;
						DBGetDone = false;
						wwwFBFriendsInit = false;//ask Facebook for the friend list again
						
						trackSelected = leagueList[leagueSelected][trackInsideLeague];//saves current track selection for further use
						leaderBoardStartIndex = 0;//first position of a limited LeaderBoard name list
						
						menuSounds[0].Play ();
						menuScreen = 17;//see times
						errorID = 0;
						break;
					case 61 : //submit best time button
						if ((bestLap[0][carType][trackSelected] == 0 && bestLap[1][carType][trackSelected] == 0 && bestLap[2][carType][trackSelected] == 0) || bestLapSent[carType][leagueList[leagueSelected][trackInsideLeague]] == true){
							menuSounds[3].Play ();//no time recorded or already sent
						}else{
							keyHold = true;
							DBSendStart = false;
							DBSendDone = false;
							
							trackSelected = leagueList[leagueSelected][trackInsideLeague];//saves current track selection for further use
							
							menuSounds[0].Play ();
							menuScreen = 19;//submit best time
							errorID = 0;
						}
						break;	
					case 63 : //logout FB
						if (FBIsInit && FB.IsLoggedIn){
							FB.Logout();
							menuSounds[0].Play ();
						}else{
							menuSounds[3].Play ();//already logged off
						}
						break;		
					case 65 : //continue from FB login warning
						keyHold = true;
						menuSounds[0].Play ();
						menuScreen = 15;//login screen
						errorID = 0;
						
						if (!FB.IsLoggedIn) {
							FB.Login("", FBLoginCallback);
						}
						break;
				}
			}
			
			//CARS - change option
			if(leftKey == true && keyHold == false){
				if(menuElement[menuOption] == 10){ //10 = track selection
					keyHold = true;
					if(trackInsideLeague > 0){
						trackInsideLeague--;
						menuSounds[1].Play ();
					}else{
						if(mode != 1 && trackInsideLeague == 0 && leagueSelected > 0){ //no league selection in "ChallengeMode"
							leagueSelected--;
							trackInsideLeague = (sbyte)(leagueList[leagueSelected].Length-1);
						}else{
							menuSounds[3].Play ();
						}
					}
					trackSelected = leagueList[leagueSelected][trackInsideLeague];
				}
				
				if(menuElement[menuOption] == 11){ //11 = kart type
					keyHold = true;
					carType--;
					if(carType < 0){
						carType = 1;
					}
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 14){ //14 = opponent quantity
					if(opQuantity > 1){
						keyHold = true;
						opQuantity--;
						menuSounds[1].Play ();
					}else{
						menuSounds[3].Play ();
					}
				}
				
				if(menuElement[menuOption] == 15){ //15 = laps quantity
					if(lapQuantity > 1){
						keyHold = true;
						lapQuantity--;
						menuSounds[1].Play ();
					}else{
						menuSounds[3].Play ();
					}
				}
				
				if(menuElement[menuOption] == 23){ //sound switch
					if(soundOn == true){
						soundOn = false;
						PlayerPrefs.SetString("soundOn","f");
						AudioListener.volume = 0;
						
					}else{
						soundOn = true;
						PlayerPrefs.SetString("soundOn","t");
						AudioListener.volume = 1;
						menuSounds[1].Play ();
					}
				}
			
				if(menuElement[menuOption] == 24){ //controller switch	
					if(arrowsAtSidesOn == true && keyHold == false){
						digitalOn = false;
						analogOn = true;
						arrowsAtSidesOn = false;
						PlayerPrefs.SetString("arrowsAtSidesOn", "f");
						PlayerPrefs.SetString("analogOn", "t");
						PlayerPrefs.SetString("digitalOn", "f");
						keyHold = true;
					}
					
					if(analogOn == true && keyHold == false){
						digitalOn = true;
						analogOn = false;
						arrowsAtSidesOn = false;
						PlayerPrefs.SetString("arrowsAtSidesOn", "f");
						PlayerPrefs.SetString("analogOn", "f");
						PlayerPrefs.SetString("digitalOn", "t");
						keyHold = true;
					}
					
					if(digitalOn == true && keyHold == false){
						digitalOn = false;
						analogOn = false;
						arrowsAtSidesOn = true;
						PlayerPrefs.SetString("arrowsAtSidesOn", "t");
						PlayerPrefs.SetString("analogOn", "t");
						PlayerPrefs.SetString("digitalOn", "f");
						keyHold = true;
					}
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 44){ //assisted steer switch
					if (assistedSteerOn == true){
						assistedSteerOn = false;
						PlayerPrefs.SetString("assistedSteerOn","f");
					}else{
						assistedSteerOn = true;
						PlayerPrefs.SetString("assistedSteerOn","t");
					}					
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 56){ //Leaderboards switch
					if (leaderboardLocal == true){
						leaderboardLocal = false;
					}else{
						leaderboardLocal = true;
					}					
					menuSounds[1].Play ();
				}
			}
			
			//CARS - change option
			if(rightKey == true && keyHold == false){
				if(menuElement[menuOption] == 10){ //10 = track selection
					keyHold = true;
					if(trackInsideLeague < leagueList[leagueSelected].Length-1){
						trackInsideLeague++;
						menuSounds[1].Play ();
					}else{
						if(mode != 1 && trackInsideLeague == leagueList[leagueSelected].Length-1 && leagueSelected < leagueList.Length-1){//no league selection in "ChallengeMode"
							leagueSelected++;
							trackInsideLeague = 0;			
						}else{
							menuSounds[3].Play ();
						}
					}
					trackSelected = leagueList[leagueSelected][trackInsideLeague];
				}
				
				if(menuElement[menuOption] == 11){ //11 = kart type
					keyHold = true;
					carType++;
					if(carType > 1){
						carType = 0;
					}
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 14){ //opponent quantity
					if(opQuantity < 5){
						keyHold = true;
						opQuantity++;
						menuSounds[1].Play ();
					}else{
						menuSounds[3].Play ();
					}
				}
				
				if(menuElement[menuOption] == 15){ //15 = laps quantity
					if(lapQuantity < 50){
						keyHold = true;
						lapQuantity++;
						menuSounds[1].Play ();
					}else{
						menuSounds[3].Play ();
					}
				}
				
				if(menuElement[menuOption] == 23){ //sound switch
					if(soundOn == true){
						soundOn = false;
						PlayerPrefs.SetString("soundOn","f");
						AudioListener.volume = 0;
					}else{
						soundOn = true;
						PlayerPrefs.SetString("soundOn","t");
						AudioListener.volume = 1;
						menuSounds[1].Play ();
					}
				}
				
				
				if(menuElement[menuOption] == 24){ //controller switch
					if(arrowsAtSidesOn == true && keyHold == false){
						digitalOn = true;
						analogOn = false;
						arrowsAtSidesOn = false;
						PlayerPrefs.SetString("arrowsAtSidesOn", "f");
						PlayerPrefs.SetString("analogOn", "f");
						PlayerPrefs.SetString("digitalOn", "t");
						keyHold = true;
					}					
					if(analogOn == true && keyHold == false){
						digitalOn = false;
						analogOn = false;
						arrowsAtSidesOn = true;
						PlayerPrefs.SetString("arrowsAtSidesOn", "t");
						PlayerPrefs.SetString("analogOn", "f");
						PlayerPrefs.SetString("digitalOn", "f");
						keyHold = true;
					}
					if(digitalOn == true && keyHold == false){
						digitalOn = false;
						analogOn = true;
						arrowsAtSidesOn = false;
						PlayerPrefs.SetString("arrowsAtSidesOn", "f");
						PlayerPrefs.SetString("analogOn", "t");
						PlayerPrefs.SetString("digitalOn", "f");
						keyHold = true;
					}
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 44){ //assisted steer switch
					if (assistedSteerOn == true){
						assistedSteerOn = false;
						PlayerPrefs.SetString("assistedSteerOn","f");
					}else{
						assistedSteerOn = true;
						PlayerPrefs.SetString("assistedSteerOn","t");
					}					
					menuSounds[1].Play ();
				}
				
				if(menuElement[menuOption] == 56){ //Leaderboards switch
					if (leaderboardLocal == true){
						leaderboardLocal = false;
					}else{
						leaderboardLocal = true;
					}					
					menuSounds[1].Play ();
				}
			}
			
			switch (menuScreen){
				case 1: //single player
					prevScreen = 0;
					break;
				
				case 5: //multiplayer option
					prevScreen = 0;
					break;
				
				case 8: //options
					prevScreen = 0;
					break;
				
				case 9: //controls
					prevScreen = 0;
					break;
				
				case 10: //about
					prevScreen = 0;
					break;
					
				case 2: //track Challenge mode (track select)
					prevScreen = 12; //class select
					break;
					
				case 3: //track custom race (track select)
					prevScreen = 1;
					break;
				
				case 4: //track time trial (track select)
					prevScreen = 1;
					break;
				
				case 6: //track time race (track select)
					prevScreen = 5;
					break;
				
				case 7: //track overtake race (track select)
					prevScreen = 5;					
					break;
				
				case 11: //league challenge mode select
					prevScreen = 1;
					break;
					
				case 12: //class challenge mode select
					prevScreen = 11;
					break;
				
				case 13: //erase data screen
					prevScreen = 8;
					break;
					
				case 16: //leaderboards screen
					prevScreen = 0;
					break;
				case 18: //seetimes screen
					prevScreen = 16; //leaderboards
					break;
				case 19: //submitBest screen
					prevScreen = 16; //leaderboards
					break;
			}
			
			switch (menuScreen){
			
			case 0 : //Main menu option screen
				title = "MAIN MENU"; //HEADER
				menuElement[0] = 2;//Self Play
				menuElement[1] = 3;//MultiPlay
				menuElement[2] = 55;//Leaderboards
				menuElement[3] = 4;//Options
				menuElement[4] = 6;//About
				if (Application.platform != RuntimePlatform.IPhonePlayer){
					menuElement[5] = 0; //add exit option if we are not running on iOS
					optQuantity = 5;
				}else{
					optQuantity = 4;
				}
				break;
				
			case 1 : //Single player menu option screen
				title = "SINGLE PLAYER"; //HEADER
				menuElement[0] = 7;//Challenge mode
				menuElement[1] = 8;//Custom race
				menuElement[2] = 9;//Time trial
				menuElement[3] = 1;//Back
				optQuantity = 3;
				break;
				
			case 2 : //Single player challenge mode league select
				title = "CHALLENGE"; //HEADER
				menuElement[0] = 10;//track name
				menuElement[1] = 12;//best result
				menuElement[2] = 13;//start
				menuElement[3] = 1;//Back
				optQuantity = 3;
				break;
				
			case 3 : //Single player custom race
				title = "CUSTOM RACE"; //HEADER
				menuElement[0] = 11;//kart type
				menuElement[1] = 10;//track
				menuElement[2] = 14;//opponent quantity
				menuElement[3] = 15;//laps quantity
				menuElement[4] = 16;//start
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 4 : //Single player time trial			
				title = "TIME TRIAL"; //HEADER
				menuElement[0] = 11;//kart type
				menuElement[1] = 10;//track
				menuElement[2] = 15;//laps quantity
				menuElement[3] = 17;//best lap time
				menuElement[4] = 18;//start
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 5 : //2 players
				title = "MULTIPLAYER"; //HEADER
				menuElement[0] = 19;//Time race
				menuElement[1] = 20;//Overtakes
				menuElement[2] = 1;//Back
				optQuantity = 2;
				break;
				
			case 6 : //Multi player Time race select				
				title = "TIME RACE"; //HEADER
				menuElement[0] = 11;//kart type
				menuElement[1] = 10;//track
				menuElement[2] = 15;//laps quantity
				menuElement[3] = 21;//Start
				menuElement[4] = 1;//Back
				optQuantity = 4;
				break;
				
			case 7 : //Multiplayer Overtake race				
				title = "OVERTAKES"; //HEADER
				menuElement[0] = 11;//kart type
				menuElement[1] = 10;//track
				menuElement[2] = 14;//opponent quantity
				menuElement[3] = 15;//laps quantity
				menuElement[4] = 22;//Start
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 8 : //Options screen
				title = "OPTIONS"; //HEADER
				menuElement[0] = 23;//Sound
				menuElement[1] = 24;//Controller
				menuElement[2] = 44;//Touch steer
				menuElement[3] = 63;//Fb logout
				menuElement[4] = 25;//Erase saved data
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
			
			case 10 : //About screen
				title = "ABOUT"; //HEADER
				menuElement[0] = 45;//Game code - "Game code and 3D assets:"
				menuElement[1] = 46;//credit name
				menuElement[2] = 47;//2D art - "2D Art and Textures:"
				menuElement[3] = 48;//credit name
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 49;//Next page
				optQuantity = 5;
				break;
			
				
			case 11 : //League select screen
				title = "LEAGUE SELECT"; //HEADER
				menuElement[0] = 29;//Regional showdowns
				menuElement[1] = 30;//Empty league
				menuElement[2] = 1;//Back
				optQuantity = 2;
				break;
				
			case 12 : //VS Regional Showdowns select class..
				title = "CLASS SELECT"; //HEADER
				menuElement[0] = 31;//B class
				menuElement[1] = 32;//A class
				menuElement[2] = 1;//Back
				optQuantity = 2;
				break;
				
			case 13 : //Erase save data confirm
				title = "ERASE DATA"; //HEADER
				menuElement[0] = 26;//text: Are you sure?
				menuElement[1] = 27;//yes
				menuElement[2] = 28;//no
				optQuantity = 2;
				break;			
				
			case 14 : //About page 2
				title = "ABOUT"; //HEADER
				menuElement[0] = 51;//Music - "Music:"
				menuElement[1] = 52;//credit name
				menuElement[2] = 50;//Allignment space
				menuElement[3] = 53;//Message - "Thanks for palying!"
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
			
				
			case 15 : //FB login screen
				title = "LOGIN"; //HEADER
				menuElement[0] = 50;//Allignment space
				menuElement[1] = 50;//Allignment space
				menuElement[2] = 59;//Login to FB...
				menuElement[3] = 50;//Allignment space
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
			
			case 16 : //leaderboard menu screen
				title = "LEADERBOARDS"; //HEADER
				menuElement[0] = 11;//kart type
				menuElement[1] = 10;//track
				menuElement[2] = 56;//Leaderboard
				menuElement[3] = 61;//Submit best
				menuElement[4] = 57;//see times
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 17 : //connecting to leaderboard screen
				title = "CONNECTING"; //HEADER
				menuElement[0] = 50;//Allignment space
				menuElement[1] = 50;//Allignment space
				menuElement[2] = 60;//Connecting...
				menuElement[3] = 50;//Allignment space
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 18 : //see times screen
				title = "SEE TIMES"; //HEADER
				menuElement[0] = 58;//Leaderboards
				menuElement[1] = 50;//Allignment space
				menuElement[2] = 50;//Allignment space
				menuElement[3] = 50;//Allignment space
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 19 : //submit time screen
				title = "SUBMIT TIME"; //HEADER
				menuElement[0] = 50;//Allignment space
				menuElement[1] = 50;//Allignment space
				menuElement[2] = 62;//submit best time
				menuElement[3] = 50;//Allignment space
				menuElement[4] = 50;//Allignment space
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
				
			case 20 : //FB login warning screen
				title = "WARNING"; //HEADER
				menuElement[0] = 64;//"This section requires Facebook user authentication"
				menuElement[1] = 50;//Allignment space
				menuElement[2] = 50;//Allignment space
				menuElement[3] = 50;//Allignment space
				menuElement[4] = 65;//Continue
				menuElement[5] = 1;//Back
				optQuantity = 5;
				break;
			}
			
			//DISPLAY SELECTED OPTIONS
			sb = title;
			PrintString(0,false); //title
			
			for(int i = 0; i <= optQuantity; i++){
				bool isButton = false; //for options with button effect
				switch (menuElement[i]){
					case 0 : //Exit
					case 1 : //Back
					case 2 : //Single player
					case 3 : //Multi player
					case 4 : //Options
					case 6 : //Go to About
					
					case 7 : //SP > Challenge
					case 8 : //SP > Custom
					case 9 : //SP > Time Trial			
					
					case 13 : //Challenge > Play
					case 16 : //Custom > Play
					case 18 : //Time Trial > Play
					
					case 19 : //MP > Time Race
					case 20 : //MP > Overtake
					case 21 : //VS Time Race > Play
					case 22 : //VS Overtake > Play
					case 25 : //ERASE SAVED DATA
					case 27 : //YES ERASE
					case 28 : //NO ERASE
					case 29 : //REGIONAL SHOWDOWNS
					case 30 : //EMPTY LEAGUES
					case 31 : //B CLASS
					case 32 : //A CLASS
					case 61 : //SUBMIT BEST
					case 63 : //FB LOGOUT
					case 65 : //CONTINUE (FROM FB WARNING)
					case 55 : //LEADERBOARDS
					case 57 : //SEE TIMES
					case 49 : //NEXT (FROM ABOUT PAGE 2)
						isButton = true;
						break;
				}
				
				if (menuElement[i] == 10){//track name
					ShowArrow(i); //instead of text option we draw an arrow
					if(challengeProgression[leagueSelected][carType] < trackInsideLeague){
						sb = sb+"#"+trackNames[trackSelected]+"#";
					}else{
						sb+=trackNames[trackSelected];
					}
					
				}else if (menuElement[i] >= 31 && menuElement[i] <=32 || menuElement[i] == 11 || menuElement[i] == 24 || menuElement[i] == 44){ //arrows options
					switch (menuElement[i]){
						case 24 : //controller type
							sb += menuText[menuElement[i]];
							break;
						case 44 : //assisted steering
							sb += menuText[menuElement[i]];
							break;
						case 31 : //class buttons
						case 32 :
							if (challengeProgression[leagueSelected][menuElement[i]-31] == -1){//not available
								sb = sb+"#"+menuText[menuElement[i]]+"#";
							}else{
								sb+=menuText[menuElement[i]];
							}
							break;
					}
				}else{
					sb += menuText[menuElement[i]];
				}
				
				if (menuElement[i] == 11){ //kart type
					ShowArrow(i); //instead of text option we draw an arrow
					if(carType == 1){
						if(challengeProgression[leagueSelected][carType] == -1){
							sb="#"+menuText[menuElement[i]]+"A#";
						}else{
							sb+=menuText[menuElement[i]]+"A";
						}
					}
					if(carType == 0){
						sb+=menuText[menuElement[i]]+"B";
					}
				}
					
				if (menuElement[i] == 12){//show Challenge mode best results for a track @ class
					if(challengeResult[leagueSelected][carType][trackInsideLeague] != 0){
						sb += challengeResult[leagueSelected][carType][trackInsideLeague];
					}else{
						sb += "N/R"; //not raced
					}
				}
				
				if (menuElement[i] == 14){ //Number of opponents
					ShowArrow(i); //instead of text option we draw an arrow
					sb += opQuantity;
				}
				
				if (menuElement[i] == 15){ //Number of laps
					ShowArrow(i); //instead of text option we draw an arrow
					sb += lapQuantity;
				}
				
				if (menuElement[i] == 17){ //best lap time
					if(bestLap[2][carType][trackSelected] != 0 || bestLap[1][carType][trackSelected] != 0 || bestLap[0][carType][trackSelected] != 0){
						sb += bestLap[2][carType][trackSelected];
						sb += "'";
						sb += bestLap[1][carType][trackSelected];
						sb += "\"";
						sb += bestLap[0][carType][trackSelected];
					}else{
						sb +="No time!";
					}
				}
				
				if (menuElement[i] == 23){ //sound option
					ShowArrow(i); //instead of text option we draw an arrow					
					if(soundOn == true){
						sb += "On"; //message to tell player sound is on
					}else{
						sb += "Off"; //message to tell player sound is off
					}					
				}
				
				if (menuElement[i] == 24){ //controller type
					ShowArrow(i); //instead of text option we draw an arrow					
					if(digitalOn == true){
						sb += "Digital"; //message to tell player is in digital mode
					}	
					if(analogOn == true){
						sb += "Analog"; //message to tell player is in analog mode	
					}
					if(arrowsAtSidesOn == true){
						sb += "Arrows at sides"; //message to tell player is in arrows mode	
					}						
				}
				
				if (menuElement[i] == 44){ //assisted steering
					ShowArrow(i); //instead of text option we draw an arrow					
					if(assistedSteerOn == true){
						sb += "On"; //message to tell player assisted steering is on							
					}else{
						sb += "Off"; //message to tell player assisted steering is off
					}
				}
				
				if (menuElement[i] == 56){ //leaderboard option
					ShowArrow(i); //instead of text option we draw an arrow					
					if(leaderboardLocal == true){
						sb += "Friends"; //message to tell player leaderdoard is for friends
					}else{
						sb += "All"; //message to tell player leaderdoard is for all
					}					
				}
				
				if (menuElement[i] == 58){ //leaderboardtimes
					ShowUpDownArrow(); //instead of text option we draw an arrow	
					
					if(downKey == true && leaderBoardStartIndex < leaderBoardListNames.Length-leaderBoardRows){ //move the first ranked name!
						leaderBoardStartIndex++;
					}
					if(upKey == true && leaderBoardStartIndex > 0){ //move the first ranked name!
						leaderBoardStartIndex--;
					}
						
					for(int j = leaderBoardStartIndex; j < leaderBoardStartIndex+leaderBoardRows; j++){
						if (j < leaderBoardListNames.Length){
							sb += (j+1)+"."+leaderBoardListNames[j]+"."+leaderBoardListTimes[j][2]+"'"+leaderBoardListTimes[j][1]+"\""+leaderBoardListTimes[j][0]+"\n";
						}
					}
					
					if (leaderBoardListNames.Length == 0){
						sb = "No times";
					}
					
					if (errorID != 0){
						sb = errorMessages[errorID];
					}
				}
				
				if (menuElement[i] == 59){ //logging in
					if (FBIsInit){
						if (errorID != 0){
							sb=errorMessages[errorID];
						}else if (FB.IsLoggedIn){
							if (FB.UserId != null && FB.UserId != string.Empty){
								FBMyUserID = FB.UserId;
							}
							FB.API("me", Facebook.HttpMethod.GET, FBCallbackUserData);
							menuScreen = 16;
						}												
					}					
				}
				
				if (menuElement[i] == 60){ //connecting...
					if (!DBGetStart){
						
						if (leaderboardLocal && !FBMyFriendListDone){ //initialize FB
							FBMyFriendsGet(ref FBMyFriendList);//connection error will be detected inside this function
						}else{//after initializing Fb and FB error free
							StartCoroutine(DBGetScores(dbGetURL, trackSelected, carType, leaderboardLocal, FBMyUserID, FBMyFriendList));
							DBGetStart = true;
							FBMyFriendListDone = false;//start next FB recognition
						}
					}
					
					if (DBGetDone){
						menuScreen = 18;//go to See Times Menu
						DBGetDone = DBGetStart = DBSendDone = DBSendStart = false; //start next connection from the start
					}
					
					if (errorID != 0){//connection error will be detected inside DBGetScores function
						sb = errorMessages[errorID];
					}
				}
				
				if (menuElement[i] == 61){ //submit best lap
					if(bestLap[0][carType][trackSelected] == 0 && bestLap[1][carType][trackSelected] == 0 && bestLap[2][carType][trackSelected] == 0){
						sb = sb.Insert(0,"#");
						sb+="No time!#";
					}else if (bestLapSent[carType][trackSelected] == false){
						sb+=bestLap[2][carType][trackSelected]+"'"+bestLap[1][carType][trackSelected]+"\""+bestLap[0][carType][trackSelected];
					}else{
						sb = sb.Insert(0,"#");
						sb+="Sent!#";
					}
				}
				
				if (menuElement[i] == 62){ //sending your best...
					if(!DBSendStart){ //call DBPostScore only once
						string time = DBFromRaceTimeConversion(bestLap,carType,trackSelected,2,1,0,1,2,2); //convert time from RaceManager format to DB format			
						StartCoroutine(DBPostScore(dbPostURL, FBMyFirstName, FBMyLastName, FBMyUserID, time, trackSelected, carType));
						DBSendStart = true;
					}
						
					if (DBSendDone){
						sb = "Sent OK!";
						bestLapSent[carType][leagueList[leagueSelected][trackInsideLeague]] = true; //avoid further submissions for these sets
						PlayerPrefs.SetInt("bestLapSent["+carType+"]["+leagueList[leagueSelected][trackInsideLeague]+"]",System.Convert.ToInt32(bestLapSent[carType][leagueList[leagueSelected][trackInsideLeague]])); //store in memory
					}
					
					if (errorID != 0){ //connection error will be detected inside DBPostScore function
						sb = errorMessages[errorID];
					}
				}
				
				PrintString(i+1,isButton);//all menu options + header
			}	
			
			if(menuScreen != 14){//PRINT READ ME TO THE PLAYER SCROLLING MESSAGE	
				ScrollText(true); //on all screens except 14 (About) scroll an erase old message
			}else{
				ScrollText(false); //about screen the previous text is needed to shows somewhere else
			}			
			
		}		
		
		//exit menu + go to race
		if(exitMenu == true){
			if(exitGame == true){
				if(menuTxts[0].renderer.enabled == false){//we need to wait for the text to dissapear
					//exit game here!
					Application.Quit();
				}
				
				for (int i = 0; i < menuTxts.Length; i++){//erase all previous options
					menuTxts[i].renderer.enabled = false; //remove print message
				}
				
				scrollingTxt.renderer.enabled = false;
			}else{
				scrollingTxt.text = "";
				Race.trackSelected = trackSelected; //Pass Track selection on static variable to Race scene
				Race.lapQuantity = lapQuantity; //Pass lap quantity on static variable to Race scene
				Race.mode = mode; //Pass mode selection (time trial, time race, normal race) on static variable to Race scene
				
				Race.carType = carType; //Pass carType selection (time trial, time race, normal race) on static variable to Race scene
				Race.leagueSelected = leagueSelected; //Pass leagueSelected selection (time trial, time race, normal race) on static variable to Race scene
				
				if(mode == 0 || mode == 4){//Visual&physical enemy opponents for cmode and overtakes
					Race.opQuantity = opQuantity; //Pass opQuantity limit on static variable to Race scene
				}
				
				firstTime = false; //just for debug - shuffle will be seen on menu
				
				transitionState = TransitionAnimState.doorOpening; //chane to door opening state
				GameObject race = GameObject.Find ("Race");//grab Race.cs and waits for all possible objects due to start is called before Race.cs
				race.GetComponent<Race>().InitRace(); //we cant just add Race.cs on editor, to initialize we have to call Init function	
			}
		}
		
	}
	
	//print a string to a line
	private void PrintString(int line,bool isButton) { //also changes the font if we are hoovering arrows	
		menuTxts[line].text = sb;
		
		for (int i = 0; i < sb.Length; i++){
			if (sb[i] == '#'){
				if (menuTxts[line].renderer.material.name == "font1Menu (Instance)"){
					menuTxts[line].renderer.material = font1Semitrans;
				}
				break;
			}else if(i == sb.Length-1 && menuTxts[line].renderer.material.name == "font1ST (Instance)"){
				menuTxts[line].renderer.material = font1Solid;
			}
		}
		if (sb == menuText[13] && challengeProgression[leagueSelected][carType] < trackInsideLeague && menuTxts[line].renderer.material.name == "font1Menu (Instance)"){
				menuTxts[line].renderer.material = font1Semitrans;
		}
		if (sb == menuText[13] && challengeProgression[leagueSelected][carType] >= trackInsideLeague && menuTxts[line].renderer.material.name == "font1ST (Instance)"){
				menuTxts[line].renderer.material = font1Semitrans;
		}
		
		if(isButton && menuTxts[line].transform.FindChild("OptBack") != null && menuTxts[line].transform.FindChild("OptBack").renderer != null){
			menuTxts[line].transform.FindChild("OptBack").renderer.enabled = true; //if object has a child "OptBack" with a renderer, show button texture
		}
		
		sb = string.Empty;//debug flush string at the end
	}
	
	//scroll user report message
	private void ScrollText(bool erasePreviousMsg){
		
		int messageIndex;
		string scrlMsg = string.Empty;
		
		switch (menuScreen){
			case 0 : //Main menu
				messageIndex = 33;
				break;
			case 1 : //single player
				messageIndex = 34;
				break;
			case 2 : //track select
				messageIndex = 37;
				break;
			case 3 : //track select
				messageIndex = 38;
				break;
			case 4 : //track select
				messageIndex = 39;
				break;
			case 5 : //VS track select
				messageIndex = 40;
				break;
			case 6 : //VS track select
				messageIndex = 41;
				break;
			case 7 : //VS track select
				messageIndex = 42;
				break;
			case 8 : //Options
				messageIndex = 43;
				break;
			case 10 : //about
				messageIndex = 54;
				break;
			case 11 :
				messageIndex = 35;
				break;
			case 12 :
				messageIndex = 36;
				break;
			case 14 :
				messageIndex = 54;
				break;
			case 16 :
				messageIndex = 66;
				break;
			default : //error, no message on this screen
				messageIndex = -1;
				break;
			
		}
		
		if (messageIndex == -1){ //no message on this screen
			scrollingTxt.text = "";
			startCharScrlTxt = 0;
			timeCountScrlTxt = 0.0f;
			return;
		}
		
		timeCountScrlTxt += Time.deltaTime*Race.DELTA_T_MULTIPLIER;
		
		if (timeCountScrlTxt >= spdScrlTxt){
			startCharScrlTxt++;
			timeCountScrlTxt -= spdScrlTxt;
		}
		
		if (startCharScrlTxt == maxCharsScrlTxt + menuText[messageIndex].Length){//all vars are int, dont crash!
			startCharScrlTxt = 0;
		}
		
		//erase previous message if we are changing screens
		if (menuScreen != screenPrevFrameScrltxt && erasePreviousMsg){
			startCharScrlTxt = 0;
			timeCountScrlTxt = 0.0f;
		}
		screenPrevFrameScrltxt = menuScreen;
		
		int tempi = startCharScrlTxt;
		
		for (int i = 0; i <= maxCharsScrlTxt; i++){
			if (tempi < maxCharsScrlTxt){ //31/51.. first chars are blanks on first screens, gives time to the player to read the rest of the message
				scrlMsg += " ";
				tempi++;
			}else if (tempi<maxCharsScrlTxt+menuText[messageIndex].Length){ //>=256 chars dont crash!
				scrlMsg += menuText[messageIndex].Substring(tempi-(maxCharsScrlTxt),1);
				tempi++;
			}
		}
		
		scrollingTxt.text = scrlMsg;
	}
	
	//hpol mouse over to shows arrows at left and right end of an option
	private void ShowArrow(int line){
		
		menuLArrows[line].renderer.enabled = true;
		menuRArrows[line].renderer.enabled = true;
		menuLArrows[line].collider.enabled = true; //and enable collision
		menuRArrows[line].collider.enabled = true; 
	}
	
	private void ShowUpDownArrow(){
		menuDownArrrow.renderer.enabled = menuUpArrrow.renderer.enabled = true;
		menuDownArrrow.collider.enabled = menuUpArrrow.collider.enabled = true;
	}
	
	//unused, hpol mouse over to erase arrows at left and right end of an option
	private void HideArrow(int line){
		menuLArrows[line].renderer.enabled = false;
		menuRArrows[line].renderer.enabled = false;
	}
	
	private void CheckInput(){
		fireKey = leftKey = rightKey = upKey = downKey = false;
		
		if(scrnChangeTime > 0)
		{
			scrnChangeTime -= (int)(Time.deltaTime*1000);
		}
		
		if(scrnChangeTime < 0)
		{
			fireKey = true;
			scrnChangeTime = 0;
		}
		
		if(HS_MouseOver.mouseOver && scrnChangeTime == 0)
		{
			scrnChangeTime=scrnChangeStartTime;
			switch (HS_MouseOver.menuElement){
				case "MenuText1" :
				case "ArrowL1" :
				case "ArrowR1" :
				case "ArrowUP" :
				case "ArrowDN" :
					menuOption = 0;
					break;
				case "MenuText2" :
				case "ArrowL2" :
				case "ArrowR2" :
					menuOption = 1;
					break;
				case "MenuText3" :
				case "ArrowL3" :
				case "ArrowR3" :
					menuOption = 2;
					break;
				case "MenuText4" :
				case "ArrowL4" :
				case "ArrowR4" :
					menuOption = 3;
					break;
				case "MenuText5" :
				case "ArrowL5" :
				case "ArrowR5" :
					menuOption = 4;
					break;
				case "MenuText6" :
				case "ArrowL6" :
				case "ArrowR6" :
					menuOption = 5;
					break;
			}
			
			if(HS_MouseOver.pressingLeft == true){
				leftKey = true;
			}
			if(HS_MouseOver.pressingRight == true){
				rightKey = true;
			}
			
			if(HS_MouseOver.pressingUp == true){
				upKey = true;
			}
			
			if(HS_MouseOver.pressingDown == true){
				downKey = true;
			}
			
		}
		
		if(Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)){
			downKey = true;
		}
		if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)){
			leftKey = true;
		}
		if(Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)){
			rightKey = true;
		}
		if(Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)){
			upKey = true;
		}
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKey(KeyCode.Space)){
			fireKey = true;
		}
		
		if (menuScreen == 0 && Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)){
			Application.Quit();
		}
	}
	
	//create save data
	private void CreateSaveData(){
		
		PlayerPrefs.SetInt("Header",1); //1 is just something to check is not empty
		
		challengeProgression[0][1] = -1;
		PlayerPrefs.SetInt("challengeProgression[0][1]",-1);//-1 is special value, first Kart limits Track selection
		
		challengeProgression[0][0] = 0;
		PlayerPrefs.SetInt("challengeProgression[0][0]",0);//0 is the starting value
		
		for(int a = 0; a < challengeResult.Length; a++){
			for(int b = 0; b < challengeResult[a].Length; b++){
				for(int c = 0; c < challengeResult[a][b].Length; c++){
					challengeResult[a][b][c] = 0;
				}
			}
		}
				
		for(int a = 0; a < bestLap.Length; a++){
			for(int b = 0; b < bestLap[a].Length; b++){
				for(int c = 0; c < bestLap[a][b].Length; c++){
					bestLap[a][b][c] = 0;
				}
			}
		}
	}
	
	/*All communication with DB server occurs between these functions*/
	
	/*Facebook*/
	
	void FBOnInitComplete() {
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		FBIsInit = true;
	}

	void FBOnHideUnity(bool isGameShown) {
	}
	
	void FBLoginCallback(FBResult result) {
		if (result.Error != null){
			errorID = 1;
		}else{
			if(!FB.IsLoggedIn){
				errorID = 2;
			}
		}
	}
	
	void FBCallbackUserData(FBResult result) {
		if (result.Error != null){
			errorID = 3;
		}else{
			if(result.Text != null){
				var dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.Text);
				object o;
				dict.TryGetValue("first_name", out o);
				FBMyFirstName = o.ToString();
				dict.TryGetValue("last_name", out o);
				FBMyLastName = o.ToString();
			}
		}
	}
	
	void FBMyFriendsGet(ref string[] friendList){
		string query = "https://api.facebook.com/method/friends.getAppUsers?format=json&access_token=" + FB.AccessToken;
		
		if (!wwwFBFriendsInit){
			wwwFBFriends = new WWW(query);
			wwwFBFriendsInit = true;
		}
		
		if(wwwFBFriends.isDone){
			if (wwwFBFriends.error != null){
				//detect facebook connection error=====================
				errorID = 4;
			}else{
				FBMyFriendListDone = true;
				string[] mySeparators = new string[3]{"[",",","]"};
				friendList = wwwFBFriends.text.Split(mySeparators,System.StringSplitOptions.RemoveEmptyEntries);
			}
		}
	}
	
	/*DB communication*/
	IEnumerator DBPostScore(string postURL, string fname, string lname, string userid, string time, int track, int carClass){
		
		string hash = Md5Sum(userid + time + track.ToString() + carClass.ToString() + hashKey);
		
		string post_url = postURL + 
			"?fname=" + WWW.EscapeURL(fname) + 
			"&lname=" + WWW.EscapeURL(lname) + 
			"&userid=" + userid + 
			"&time=" + time + 
			"&track=" + track + 
			"&carclass=" + carClass +
			"&hash=" + hash;
		
		WWW wwwPost = new WWW(post_url);
		yield return wwwPost;
		
		if(wwwPost.error != null){
			//error detection===============================
			/*Internet connection error can caused by different problems. If the 
			cause is intermittent communication, because the line is busy or the 
			server is overloaded, please try again. If the problem persists, there 
			may be a problem with connectivity between your device and the server.*/
			
			//The game wil be played without stats, you unable to submit or see the 
			//best times. Please try again later.
			errorID = 5;
		}else{
			if(wwwPost.text.StartsWith("ERROR")){
				errorID = System.Convert.ToInt32(wwwPost.text.Split(".".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1]);
			}
			else{
				DBSendDone = true;
			}
		}
	}
	
	IEnumerator DBGetScores(string getURL, int track, int carClass, bool local, string myID=null, string[] friendList=null){
		
		string hash = Md5Sum(track.ToString() + carClass.ToString() + hashKey);
		
		string get_url = getURL + "?track=" + track + "&carclass=" + carClass +"&friendlist=";//add name list at the end to build up the url
		if(friendList != null && leaderboardLocal == true){
			get_url += FBMyUserID;			
			if (friendList.Length > 0){
				get_url += ",";
			}			
			for(int i = 0; i < friendList.Length; i++){
				get_url += friendList[i];				
				if(i < friendList.Length-1){
					get_url += ",";
				}
			}
		}else{
			get_url += "none";
		}
		get_url += "&hash=" + hash;
		
		WWW wwwGet = new WWW(get_url);
		yield return wwwGet;
		
		if(wwwGet.error != null){
			//error detection===============================
			/*Internet connection error can caused by different problems. If the 
			cause is intermittent communication, because the line is busy or the 
			server is overloaded, please try again. If the problem persists, there 
			may be a problem with connectivity between your device and the server.*/
			
			//The game wil be played without stats, you unable to submit or see the 
			//best times. Please try again later.
			errorID = 6;
		}else{
			if(wwwGet.text.StartsWith("ERROR")){
				errorID = System.Convert.ToInt32(wwwGet.text.Split(".".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries)[1]);
			}else{
				DBGetInfo = DBDataConversion(wwwGet.text,"%#",3,100);//colum separator, col count, row count = for 100 times we hardcode!
				
				leaderBoardListNames = DBNameConversion(DBGetInfo,0,1);	
				NameSizing(ref leaderBoardListNames,leaderBoardListNameLength,"."); //names are cut or padded with '.' to a fixed length
				
				leaderBoardListTimes = DBToRaceTimeConversion(DBGetInfo,2,2,1,0,1,2,2); //(from,index,index,index,index,dignitscount,digitscount,digitscount)
				
				DBGetDone = true;
			}
		}		
	}
	
	//Data conversions between DBandRaceManager
	
	//Loads data from proper database table
	private string[][] DBDataConversion(string incomeText, string columnSeparator, int colCount, int rowCount){//row and col count static only
		string[][] returnArray = new string[rowCount][];
		
		StringReader stringReader = new StringReader(incomeText);
		string nextLine = string.Empty;
		for(int i = 0; i < rowCount; i++){
			nextLine = stringReader.ReadLine();
			if (nextLine != null && nextLine != string.Empty && nextLine.Contains(columnSeparator)){
				returnArray[i] = nextLine.Split(columnSeparator.ToCharArray(),System.StringSplitOptions.RemoveEmptyEntries);
			}
		}
		
		return returnArray;
	}
	
	//Split by name and last name by retrieving right time and adding it to a new string[] array
	private string[] DBNameConversion(string[][] dbData, int firstNameIndex, int lastNameIndex){
		
		List<string> tempList = new List<string>();
		
		for(int i = 0; i < dbData.Length; i++){
			if (dbData[i] != null && dbData[i][firstNameIndex] != null && dbData[i][lastNameIndex] != null){
				tempList.Add(dbData[i][firstNameIndex] + " " + dbData[i][lastNameIndex]);
			}
		}
		return tempList.ToArray();
	}
	
	//blankInsert is the character used to fill
	private void NameSizing(ref string[] names, int nameLength, string blankInsert){
		for(int i = 0; i < names.Length; i++){
			if (names[i].Length > nameLength){
				names[i] = names[i].Remove(nameLength);
			}
			if (names[i].Length < nameLength ){
				for(int j = names[i].Length; j < nameLength; j++){
					names[i] = names[i].Insert(j,blankInsert);
				}
			}
		}		
	}
	
	private int[][] DBToRaceTimeConversion(string[][] dbData, int timeIndex, int minutesIndex, int secondsIndex, int tenthsIndex, int minuteLength, int secondLength, int tenthLength){
		int[][] temp = new int[dbData.Length][];
		for (int i = 0; i < temp.Length; i++){
			temp[i] = new int[3];
		}
		
		for(int i = 0; i < dbData.Length; i++){
			if (dbData[i] != null && dbData[i][timeIndex] != null && dbData[i][timeIndex].Length == minuteLength+secondLength+tenthLength){
				string minute = dbData[i][timeIndex].Substring(0,minuteLength); //get the values from the time
				string second = dbData[i][timeIndex].Substring(minuteLength,secondLength);
				string tenth = dbData[i][timeIndex].Substring(minuteLength+secondLength,tenthLength);
				temp[i][minutesIndex] = System.Convert.ToInt32(minute);//building array
				temp[i][secondsIndex] = System.Convert.ToInt32(second);
				temp[i][tenthsIndex] = System.Convert.ToInt32(tenth);
			}
		}
		return temp;
	}
	
	private string DBFromRaceTimeConversion(sbyte[][][] bestLapTimes, sbyte car, sbyte track, int minuteIndex, int secondIndex, int tenthIndex, int minuteLength, int secondLength, int tenthLength){
		
		string t = string.Empty;
		
		if(bestLapTimes[minuteIndex][car][track].ToString().Length < minuteLength){
			t+="0";
		}
		t+= bestLapTimes[minuteIndex][car][track].ToString();
		if(bestLapTimes[secondIndex][car][track].ToString().Length < secondLength){
			t+="0";
		}
		t+= bestLapTimes[secondIndex][car][track].ToString();
		if(bestLapTimes[tenthIndex][car][track].ToString().Length < tenthLength){
			t+="0";
		}
		t+= bestLapTimes[tenthIndex][car][track].ToString();
		
		return t;
	}
	
	/*String handling functions*/
	public string Md5Sum(string strToEncrypt) {
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hashed bytes back to a string (base 16)
		string hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++) { 
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}
	
	//banner ad
	public void StartBannerAd ()
	{	
		adEnabled = true;
		
		try{
			#if UNITY_ANDROID			
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("EnableAds");
			#endif
		}catch (System.Exception e) {
			print ("Unity error calling Java: " + e);
		}
		return;		
	}
	
	public void FinishBannerAd(){
		
		adEnabled = false;
		
		if (Application.platform == RuntimePlatform.Android){
			try{
				#if UNITY_ANDROID			
					AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
					jo.Call("DisableAds");
				#endif
			}catch (System.Exception e) {
				print ("Unity error calling Java: " + e);
			}
		}
		return;		
	}
	
}

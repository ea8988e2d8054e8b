/*
 * Each frame this picks a camera state from race, menu, map and car flags, then places and sizes
 * the orthographic camera for it. In a race it follows the player's car. In the menu it eases to a
 * fixed spot, and during the grid animation it eases to the first grid slot. On the grid it grows
 * size and tilt to race values, on the logo screen it fades logos, and in the level editor it
 * takes keys and the scroll wheel. SetCamState runs before the switch, which reads the camState it
 * writes. The statics camState, CamPosition, showingLogos and inMenuZone expose results to other
 * scripts.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {

    public static bool showingLogos = true;
    public static bool inMenuZone = true;

    public GameObject plCar;
    /// <summary>
    /// Scratch pivot: in a race it holds the follow point and the smoothed car rotation, so
    /// Translate can offset along the car's heading.
    /// </summary>
    public GameObject rotHelper;
    public float forwardDist;
    public float depthDist;
    public float forwardDistGridAnim;
    public float depthDistGridAnim;
    public float relativeHeight;
    public float rotInterpolationSpeed;
    public float raceSize;
    public float menuSize;
    public float gridSize;
    public float gameLogoSize;
    public float xAngleInRace;
    public float xAngleInGridAnimation;
    public float xAngleInLevelEditor;
    public float zoomSpeedLevelEditor;
    public Vector3 menuPosPlus;
    public Vector3 menuPosFree;

    public static CamStates camState;
    /// <summary>
    /// Copied from the camera position at the end of every Update, after the state's movement.
    /// </summary>
    public static Vector3 CamPosition;   
    public static Vector3 firstGridPosition;

    Vector3 menuPos;

    public Vector3 gameLogoPos;

    Vector3 nextPos;

    public float menuInterpolationSpeed;

    /// <summary>
    /// Logo sequence step while MainMenu.firstTime is set: 0 company logo, 1 game logo, 2 menu.
    /// </summary>
    int firstTimeSubState = 0;

    /// <summary>
    /// Grows only during step 0 and is not reset in this class.
    /// </summary>
    float timeToAutoAdv = 0f;

    public float logoAlphaSpeed;
    /// <summary>
    /// Alpha shared by the logoBack and companyLogo materials; starts opaque and is clamped at 0.
    /// </summary>
    float logoAlpha = 1;
    // Use this for initialization
    void Start()
    {
        // Transparent objects are sorted by distance along the view direction, which suits an
        // orthographic camera.
        Camera.main.transparencySortMode = TransparencySortMode.Orthographic;

        // Chosen once here; SetCamState also uses menuPos to decide inMenuZone.
        if (MainMenu.freeVersion)
        {
            menuPos = menuPosFree;
        }
        else
        {
            menuPos = menuPosPlus;
        }
        
    }

    // Update is called once per frame
    void Update()
    {

        SetCamState();

        switch (camState)
        {
            case CamStates.inRace:
                {

                    if (camera.orthographicSize != raceSize)
                    {
                        camera.orthographicSize = raceSize;
                    }

                    if (transform.eulerAngles.x != xAngleInRace)
                    {
                        transform.eulerAngles = new Vector3(xAngleInRace, 0, 0);
                    }

                    // Follows the car's carX and carZ values rather than its transform, at a fixed
                    // height of relativeHeight.
                    nextPos.Set(plCar.GetComponent<Car>().carX, relativeHeight, depthDist + plCar.GetComponent<Car>().carZ);

                    rotHelper.transform.position = nextPos;
                    // t is deltaTime × rotInterpolationSpeed: at 60 fps and a speed of 5, each
                    // frame closes about 8% of the remaining angle, so the view lags on sharp
                    // turns.
                    rotHelper.transform.rotation = Quaternion.Slerp(rotHelper.transform.rotation, plCar.transform.rotation, Time.deltaTime * rotInterpolationSpeed);

                    // Translate works in the helper's local space, so forwardDist is applied along
                    // its smoothed heading, not along world x.
                    rotHelper.transform.Translate(forwardDist, 0, 0);

                    transform.position = rotHelper.transform.position;


                    break;
                }
            case CamStates.inMenu:
                {
                    if (camera.orthographicSize != menuSize)
                    {
                        camera.orthographicSize = menuSize;
                    }

                    rotHelper.transform.position = menuPos;
                    // Vector3.Slerp treats positions as vectors from the world origin, so the
                    // camera arcs rather than moving straight, easing faster at higher frame
                    // times.
                    transform.position = Vector3.Slerp(transform.position, rotHelper.transform.position, Time.deltaTime * menuInterpolationSpeed);


                    break;
                }
            case CamStates.inGridAnimation:
                {
                    if (camera.orthographicSize != gridSize)
                    {
                        camera.orthographicSize = gridSize;
                    }

                    if (transform.eulerAngles.x != xAngleInGridAnimation)
                    {
                        transform.eulerAngles = new Vector3(xAngleInGridAnimation, 0, 0);
                    }

                    // Target is firstGridPosition shifted by forwardDistGridAnim on x and
                    // depthDistGridAnim on z; that static is only read in this class.
                    nextPos.Set((firstGridPosition.x + forwardDistGridAnim), relativeHeight, depthDistGridAnim + firstGridPosition.z);

                    transform.position = Vector3.Slerp(transform.position, nextPos, Time.deltaTime * menuInterpolationSpeed);

                    break;
                }
            case CamStates.inGrid:
                {                    

                    // Grows by deltaTime × Race.DELTA_T_MULTIPLIER per frame. With a step of 0.5
                    // and raceSize 12, a size of 11.8 becomes 12.3 and the next check snaps it to
                    // 12.
                    if (camera.orthographicSize < raceSize)
                    {
                        camera.orthographicSize += Time.deltaTime * Race.DELTA_T_MULTIPLIER;
                     
                    }

                    if (camera.orthographicSize >= raceSize)
                    {
                        camera.orthographicSize = raceSize;
                    }

                    // Tilt eases toward the race angle at the same rate and is snapped the same
                    // way.
                    if (transform.eulerAngles.x < xAngleInRace)
                    {
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x + Time.deltaTime * Race.DELTA_T_MULTIPLIER, 0, 0);
                    }

                    if (transform.eulerAngles.x >= xAngleInRace)
                    {
                        transform.eulerAngles = new Vector3(xAngleInRace, 0, 0);
                    }

                    // Only the yaw is synced, so when the race starts, the rotation slerp in the
                    // race case begins from the car's heading and does not swing.
                    if (rotHelper.transform.eulerAngles.y != plCar.transform.eulerAngles.y)
                    {
                        rotHelper.transform.eulerAngles = new Vector3(rotHelper.transform.eulerAngles.x, plCar.transform.eulerAngles.y, rotHelper.transform.eulerAngles.z);
                    }

                    // Unlike the race case, this uses the car transform, and forwardDist is added
                    // on world x.
                    nextPos.Set(plCar.transform.position.x + forwardDist, relativeHeight, plCar.transform.position.z + depthDist);

                    transform.position = Vector3.Slerp(transform.position, nextPos, Time.deltaTime * menuInterpolationSpeed);

                    break;
                }
            // Company logo step: the camera is left untouched.
            case CamStates.inCompLogo:
                {
                    break;
                }
            case CamStates.inGameLogo:
                {
                    if (camera.orthographicSize != gameLogoSize)
                    {
                        camera.orthographicSize = gameLogoSize;
                    }



                    // With logoAlphaSpeed 0.5, both logos go fully transparent after 2 seconds.
                    logoAlpha -= logoAlphaSpeed * Time.deltaTime;

                   if (logoAlpha < 0)
                   {
                       logoAlpha = 0;
                   }


                    // Looked up by name every frame; these objects are destroyed once the sequence
                    // reaches the menu.
                    GameObject logoBack = GameObject.Find("logoBack");
                    GameObject companyLogo = GameObject.Find("companyLogo");

                    logoBack.renderer.material.color = new Color(logoBack.renderer.material.color.r, logoBack.renderer.material.color.g, logoBack.renderer.material.color.b, logoAlpha);
                    companyLogo.renderer.material.color = new Color(companyLogo.renderer.material.color.r, companyLogo.renderer.material.color.g, companyLogo.renderer.material.color.b, logoAlpha);

                       rotHelper.transform.position = gameLogoPos;
                  transform.position = rotHelper.transform.position;



                    break;
                }
            case CamStates.inLevelEditor:
                {

                    // Shift plus scroll down enlarges the orthographic size (zooms out), and shift
                    // plus scroll up shrinks it, by a fixed step per frame.
                    if (Input.GetAxis("Mouse ScrollWheel") < 0 && Input.GetKey("left shift"))
                    {
                        Camera.main.orthographicSize += zoomSpeedLevelEditor;
                    }

                    if (Input.GetAxis("Mouse ScrollWheel") > 0 && Input.GetKey("left shift"))
                    {
                        Camera.main.orthographicSize -= zoomSpeedLevelEditor;
                    }

                    // Each held key pans 10 world units per frame, so the speed depends on the
                    // frame rate.
                    if (Input.GetKey(KeyCode.W))
                    {
                        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z+10);
                    }
                    if (Input.GetKey(KeyCode.A))
                    {
                        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x-10, Camera.main.transform.position.y, Camera.main.transform.position.z);
                    }
                    if (Input.GetKey(KeyCode.S))
                    {
                        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z-10);
                    }
                    if (Input.GetKey(KeyCode.D))
                    {
                        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x+10, Camera.main.transform.position.y, Camera.main.transform.position.z);
                    }


                    // Forces the editor tilt each frame and keeps the current y and z rotation.
                    transform.eulerAngles = new Vector3(xAngleInLevelEditor, transform.eulerAngles.y, transform.eulerAngles.z);
                    break;
                }
        }

        CamPosition = transform.position;

    }

    /// <summary>
    /// Later checks override earlier ones: race, then finished, then pause, then menu/logos, then
    /// grid, then editor. With lap 4 of 3 and pause set, inPause wins. raceFinished and inPause
    /// have no case in Update, so the camera stays put. If nothing matches, last frame's state
    /// remains.
    /// </summary>
    void SetCamState()
    {

        if (plCar.GetComponent<Car>().getLap() <= Race.lapQuantity && plCar.GetComponent<Car>().onGrid == false && !Race.inMenu)
        {
            camState = CamStates.inRace;

        }

        if (plCar.GetComponent<Car>().getLap() > Race.lapQuantity)
        {
            camState = CamStates.raceFinished;
        }

        if (Race.pauseApl == true)
        {
            camState = CamStates.inPause;
        }

        if (Race.inMenu)
        {

            if (firstTimeSubState == 0)
            {
                timeToAutoAdv += Time.deltaTime;
            }

            // A click advances the step only below 2; step 0 also advances after more than 5
            // seconds with no click.
            if ((Input.GetMouseButtonDown(0) && firstTimeSubState < 2) || (timeToAutoAdv > 5f && firstTimeSubState == 0))
            {
                firstTimeSubState++;

                // camState still holds the logo state from last frame, so the first menu sound
                // plays when a click leaves the game logo screen.
                if (camState == CamStates.inGameLogo)
                {
                    GameObject menu = GameObject.Find("Main Menu");
                    menu.GetComponentInChildren<MainMenu>().menuSounds[0].Play();
                }
            }

            if (MainMenu.firstTime && firstTimeSubState == 0)
            {
                camState = CamStates.inCompLogo;
            }

            if (MainMenu.firstTime && firstTimeSubState == 1)
            {
                camState = CamStates.inGameLogo;
                
            }

            // On reaching the menu, the logo objects are destroyed and unused assets are released.
            if (!MainMenu.firstTime || (MainMenu.firstTime && firstTimeSubState == 2))
            {
                camState = CamStates.inMenu;
                showingLogos = false;
                Destroy(GameObject.Find("Menu Start"));
                Destroy(GameObject.Find("companyLogo"));
                Destroy(GameObject.Find("LogoCamera"));
                Destroy(GameObject.Find("flag"));
                Destroy(GameObject.Find("gameLogo"));
                Destroy(GameObject.Find("logoBack"));

                Resources.UnloadUnusedAssets();

            }

        }

        // Needs a loaded track and the car on the grid. Transition states other than the two below
        // leave camState unchanged.
        if ((plCar.GetComponent<Car>().getLap() <= Race.lapQuantity && plCar.GetComponent<Car>().onGrid == true && Map.trackLoaded == true && !Race.inMenu))
        {
            if (MainMenu.transitionState == TransitionAnimState.gridAnimation)
            {
                camState = CamStates.inGridAnimation;
            }

            if (MainMenu.transitionState == TransitionAnimState.readyToRace)
            {
                camState = CamStates.inGrid;
            }

        }

        // The level editor overrides every other state.
        if (Map.editorActive)
        {
            camState = CamStates.inLevelEditor;
        }

        // inMenuZone is true only in the menu state while the camera is within six tiles right of
        // menuPos.x. With a tile width of 100, that means x ≤ menuPos.x + 600.
        if (transform.position.x <= menuPos.x + Race.TILE_SIZE_X * 6 && camState == CamStates.inMenu)
        {
            inMenuZone = true;
        }
        else
        {
            inMenuZone = false;
        }
        
    }

    

}

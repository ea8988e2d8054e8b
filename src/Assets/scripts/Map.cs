/*
 * Builds a tile-based track in the scene from a text resource and, in non-release builds, offers
 * an in-game editor for it. Init loads the text, parses it with LayerEvents.MapToIntArray into the
 * track grid, and DrawMap instantiates one prefab per cell under this transform. Opening the
 * editor also draws Car.colMap as a second layer under the "Invisible" child. The pencil and
 * picker tools raycast down onto tiles to edit them, and SetChanges rebuilds both grids by
 * raycasting every cell before redrawing. The static flags persist across instances and decide
 * whether Init reloads the text or only reparses it.
 */
using UnityEngine;

public class Map : MonoBehaviour {
	
	/// <summary>
	/// Raw track text read from Resources; it is static, so it outlives this component.
	/// </summary>
	public static string map;
	/// <summary>
	/// Indexed [column][row]; DrawMap, PencilTool, PickerTool and SaveToFile all use that order.
	/// </summary>
	public int[][] track;
	/// <summary>
	/// Prefabs indexed by tile number: a grid value picks the prefab, and TileFinder maps names
	/// back to the first matching index.
	/// </summary>
	public GameObject[] tile;
	public float mapHeight;
	/// <summary>
	/// Set by LoadTrack and never cleared in this class, so later Init calls reparse the same map
	/// string.
	/// </summary>
	public static bool trackLoadInit = false;
	public static bool trackLoaded = false;
	
	public static bool editorActive = false;
	public static string textShow;
	/// <summary>
	/// Read here as 0 toggle editor, 1 show/hide invisible, 2 prepare added tiles, 3 apply changes,
	/// 4 apply and save.
	/// </summary>
	public static bool[] editorButtons = new bool[6];
	
	/// <summary>
	/// Assigned only when the editor opens; every method touching the invisible layer relies on
	/// that having happened first.
	/// </summary>
	private GameObject invTileContainer;
	
	private bool showInvisible;
	
	public LayerMask invisibleLayer;
	public LayerMask visibleLayer;
	
	private int selectedTile;
	private GameObject selectedTileGO;
	private TextMesh selectedTileText;
	/// <summary>
	/// Remaining OnGUI calls for the current message; TextShow resets it to 100.
	/// </summary>
	private int textCount = 200;
	
	/// <summary>
	/// Existing tiles are removed first, so a repeated Init does not stack a second copy of the
	/// track.
	/// </summary>
	public void Init() {
		if (trackLoaded) {
			UnloadTrack();
		}
		if (!trackLoadInit) {
			LoadTrack();
		}
		if (trackLoadInit && !trackLoaded) {
			track = LayerEvents.MapToIntArray(map, Race.trackSize, Race.trackSize, 0);
			DrawMap(track, Race.trackSize, Race.trackSize, 0);
			trackLoaded = true;
		}
		// Both objects must exist in the scene, or the GetComponent call throws on the null result
		// of Find.
		selectedTileGO = GameObject.Find("EditorTileSelected");
		selectedTileText = GameObject.Find("EditorTileText").GetComponent<TextMesh>();
	}
	
	private void LoadTrack() {
		if (map != null) {
			map = null;
		}
		// The resource name is "track" followed by the selected track, e.g. "track3"; SaveToFile
		// writes to the matching file.
		TextAsset textAsset = (TextAsset)Resources.Load("track"+Race.trackSelected, typeof(TextAsset));
		map = textAsset.text;
		trackLoadInit = true;
	}
	
	/// <summary>
	/// Cell (i,k) is centred at x = i*TX + TX/2 and z = -k*TY - TX/2 with integer division; for TX
	/// = TY = 10, cell (2,1) lands at (25, mapHeight, -15). Layer 0 goes under this transform on
	/// layer 8, layer 1 under the invisible container on layer 9; any other value leaves the tile
	/// at the root.
	/// </summary>
	public void DrawMap(int[][] loadedMap, int columns, int rows, int layer) {
		int tileSizeX = Race.TILE_SIZE_X;
		int tileSizeY = Race.TILE_SIZE_Y;
		int targetTile = 0;
		
		GameObject obs;

		for (int i = 0; i < columns; i++) {
			for (int k = 0; k < rows; k++) {
				targetTile = loadedMap[i][k];
				obs = Instantiate(tile[targetTile]) as GameObject;
				obs.transform.position = new Vector3(i*tileSizeX + tileSizeX/2, mapHeight, -k*tileSizeY - tileSizeX/2);
				obs.transform.rotation = Quaternion.Euler(270, 180, 0);
				obs.transform.localScale = Vector3.one;
				obs.tag = "Tile";
				// Giving the clone its prefab's exact name is what lets TileFinder match it back
				// to an index.
				obs.name = tile[targetTile].name;
	
				if (layer == 0) {
					obs.transform.parent = transform;
					obs.layer = 8;
				}
				if (layer == 1) {
					obs.transform.parent = invTileContainer.transform;
					obs.layer = 9;
				}
			}
		}
		obs = null;
	}
	
	private void UnloadTrack() {
		// Removes every object tagged "Tile" in the scene, not only children of this transform.
		GameObject[] gameObjectsToRemove = GameObject.FindGameObjectsWithTag("Tile");

		foreach (GameObject gameObjectToRemove in gameObjectsToRemove) {
			Destroy(gameObjectToRemove);
		}
		gameObjectsToRemove = null;
		trackLoaded = false;
	}
	
	void Update() {
		if (!MainMenu.releaseBuild) {
			if (Input.GetKeyDown(KeyCode.E) || editorButtons[0]) {
				if (Race.initFinished) {
					if (!editorActive) {
						editorActive = true;
						Race.pauseApl = true;
						// The invisible layer must be created before colliders and visibility are
						// set, because those steps iterate invTileContainer.
						CreateInvisibleObjects();
						CreateColliders();
						ShowInvisibleGO();
						GameObject.Find("EditorTileCamera").camera.enabled = true;
						TextShow("EDITOR ON");
					}
					else {
						editorActive = false;
						Race.pauseApl = false;
						HideInvisibleGO();
						DestroyColliders();
						DestroyInvisibleObjects();
						GameObject.Find("EditorTileCamera").camera.enabled = false;
						TextShow("EDITOR OFF");
					}
				}
			}
		}
		
		if (editorActive) {
			if (Input.GetKeyDown(KeyCode.C) || editorButtons[3] || editorButtons[4]) {
				SetChanges();
				// Saving happens after SetChanges, so the file reflects the grids just rebuilt
				// from the scene.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || editorButtons[4]) {
					SaveToFile("Assets/Resources/track"+Race.trackSelected+".txt");
				}
			}
			
			// Scrolling with left Shift held is not treated as tile selection.
			if (Input.GetAxis("Mouse ScrollWheel") != 0 && !Input.GetKey(KeyCode.LeftShift)) {
				ChangeSelectedTile();
			}
			
			if (Input.GetMouseButton(0)) {
				PencilTool();
			}
			
			if (Input.GetMouseButton(1)) {
				PickerTool();
			}
			
			if (Input.GetKeyDown(KeyCode.I) || editorButtons[1]) {
				if (!showInvisible) {
					ShowInvisibleGO();
					TextShow("SHOW INVISIBLE");
				}
				else {
					HideInvisibleGO();
					TextShow("HIDE INVISIBLE");
				}
			}
			
			if (editorButtons[2]) {
				PrepareAddedTiles();
			}
		}

	}
		
	private void CreateInvisibleObjects() {
		invTileContainer = transform.FindChild("Invisible").gameObject;
		DrawMap(Car.colMap, Race.trackSize, Race.trackSize, 1);
	}
	
	private void DestroyInvisibleObjects() {
		foreach (Transform child in invTileContainer.transform) {
			Destroy(child.gameObject);
		}
	}
	
	private void CreateColliders() {
		foreach (Transform child in transform) {
			// The "Invisible" container itself is skipped; its children get colliders in the
			// second loop.
			if (child.collider == null && child.name != "Invisible") {
				child.gameObject.AddComponent<BoxCollider>();
			}
		}
	
		foreach (Transform child in invTileContainer.transform) {
			if (child.collider == null) {
				child.gameObject.AddComponent<BoxCollider>();
			}
		}
	}
	
	private void DestroyColliders() {
		foreach (Transform child in transform) {
			if (child.collider != null && child.name != "Invisible") {
				Destroy(child.GetComponent<BoxCollider>());
			}
		}
	
		foreach (Transform child in invTileContainer.transform) {
			if (child.collider != null) {
				Destroy(child.GetComponent<BoxCollider>());
			}
		}
	}
	
	private void ShowInvisibleGO() {
		foreach (Transform child in invTileContainer.transform) {
			if (child.renderer != null) {
				child.renderer.enabled = true;	
			}
		}
		
		// Hides visible tiles and their direct children, one level deep; the inner loop skips
		// "Invisible" so the tiles just enabled stay shown.
		foreach (Transform child in transform) {
			if (child.renderer != null) {
				child.renderer.enabled = false;
			}
			if (child.childCount > 0 && child.name != "Invisible") {
				foreach (Transform children in child) {
					if (children.renderer != null) {
						children.renderer.enabled = false;
					}
				}
			}
		}
		showInvisible = true;
	}
	
	private void HideInvisibleGO() {
		foreach (Transform child in invTileContainer.transform) {
			if (child.renderer != null) {
				child.renderer.enabled = false;	
			}
		}
		
		foreach (Transform child in transform) {
			if (child.renderer != null) {
				child.renderer.enabled = true;
			}
			if (child.childCount > 0 && child.name != "Invisible") {
				foreach (Transform children in child) {
					if (children.renderer != null) {
						children.renderer.enabled = true;
					}
				}
			}
		}
		showInvisible = false;
	}
	
	/// <summary>
	/// The index wraps: with 5 prefabs, scrolling up from 4 gives 5, which resets to 0. When called
	/// from PickerTool without scrolling, it only wraps and rebuilds the preview.
	/// </summary>
	private void ChangeSelectedTile() {
		if (Input.GetAxis("Mouse ScrollWheel") > 0) { 
			selectedTile++;
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0) {
			selectedTile--;
		}
		if (selectedTile < 0) {
			selectedTile = tile.Length-1;
		}
		if (selectedTile > tile.Length-1) {
			selectedTile = 0;
		}
		Transform tileGO = selectedTileGO.transform;
		// Destroy takes effect at the end of the frame, so the old transform can still be read
		// just below.
		Destroy(selectedTileGO);
		selectedTileGO = Instantiate(tile[selectedTile]) as GameObject;
		selectedTileGO.transform.position = tileGO.position;
		selectedTileGO.transform.rotation = tileGO.rotation;
		selectedTileGO.name = "EditorTileSelected";
		selectedTileText.text = "Tile: "+selectedTile;
	}
	
	private void PencilTool() {
		Vector3 worldposition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		RaycastHit hit;
		LayerMask targetLayer;
		
		if (!showInvisible) {
			targetLayer = visibleLayer;
		}
		else {
			targetLayer = invisibleLayer;
		}
		
		// Casts straight down from the cursor's world point, only against the layer currently
		// shown.
		if (Physics.Raycast(worldposition, Vector3.down, out hit, Race.TILE_SIZE_Y*8, targetLayer)) {
			Vector3 hitPosition = hit.transform.position;
			Destroy(hit.collider.gameObject);
			GameObject newTile = Instantiate(tile[selectedTile]) as GameObject;
			newTile.transform.position = hitPosition;
			newTile.transform.rotation = selectedTileGO.transform.rotation;
			newTile.name = ("tile_"+selectedTile);
			newTile.tag = "Tile";
			
			newTile.AddComponent<BoxCollider>();
			
			if (!showInvisible) {
				// The grid index comes from the tile centre: x 25 and z -15 with tile size 10 give
				// [2][1].
				track[(int)hitPosition.x/Race.TILE_SIZE_X][(int)-hitPosition.z/Race.TILE_SIZE_Y] = selectedTile;
				newTile.transform.parent = transform;
				newTile.layer = LayerMask.NameToLayer("VisibleTiles");
			}
			else {
				Car.colMap[(int)hitPosition.x/Race.TILE_SIZE_X][(int)-hitPosition.z/Race.TILE_SIZE_Y] = selectedTile;
				newTile.transform.parent = invTileContainer.transform;
				newTile.layer = LayerMask.NameToLayer("InvisibleTiles");
			}
		}
	}
	
	private void PickerTool() {
		Vector3 worldposition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		// Returns early when the cursor cell falls outside the trackSize square.
		if ((int)worldposition.x/Race.TILE_SIZE_X < 0 || (int)-worldposition.z/Race.TILE_SIZE_Y < 0 || (int)worldposition.x/Race.TILE_SIZE_X >= Race.trackSize || (int)-worldposition.z/Race.TILE_SIZE_Y >= Race.trackSize) {
			return; //outside the track
		}
		
		if (!showInvisible) {
			selectedTile = track[(int)worldposition.x/Race.TILE_SIZE_X][(int)-worldposition.z/Race.TILE_SIZE_Y];
		}
		else {
			selectedTile = Car.colMap[(int)worldposition.x/Race.TILE_SIZE_X][(int)-worldposition.z/Race.TILE_SIZE_Y];
		}
		ChangeSelectedTile();
	}
	
	/// <summary>
	/// Adopts root objects named "tile_N", placed by hand in the scene: it snaps their height and
	/// yaw, then files 1–46 and 144+ as visible and 47–143 as invisible, leaving 0 at the root. A
	/// non-numeric suffix makes Convert.ToInt32 throw.
	/// </summary>
	private void PrepareAddedTiles() {
		GameObject[] newGameObjects = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < newGameObjects.Length; i++) {
			if (newGameObjects[i].transform.parent == null && newGameObjects[i].name.StartsWith("tile_")) {
				string[] tileNames = newGameObjects[i].name.Split('_');
				int tileNumber = System.Convert.ToInt32(tileNames[1]);

				newGameObjects[i].transform.eulerAngles = new Vector3(newGameObjects[i].transform.eulerAngles.x, 180, newGameObjects[i].transform.eulerAngles.z);
				newGameObjects[i].transform.position = new Vector3(newGameObjects[i].transform.position.x, mapHeight, newGameObjects[i].transform.position.z);
				newGameObjects[i].tag = "Tile";
				if ((tileNumber > 0 && tileNumber <= 46) || tileNumber >= 144) {
					newGameObjects[i].layer = 8;
					newGameObjects[i].transform.parent = transform;
				}
				if (tileNumber > 46 && tileNumber < 144) {
					newGameObjects[i].layer = 9;
					newGameObjects[i].transform.parent = invTileContainer.transform;
				}
			}
		}
	}
	
	/// <summary>
	/// Colliders are needed for TileFinder's raycasts. The grids are read before the objects are
	/// destroyed, and the redraw gives every tile its canonical position and name.
	/// </summary>
	private void SetChanges() {
		CreateColliders();
		track = TileFinder(Race.trackSize, Race.trackSize, 0);
		Car.colMap = TileFinder(Race.trackSize, Race.trackSize, 1);

		foreach (Transform child in transform) {
			if (child.name != "Invisible") {
				Destroy(child.gameObject);
			}
		}
		foreach (Transform child in invTileContainer.transform) {
			Destroy(child.gameObject);
		}

		DrawMap(track, Race.trackSize, Race.trackSize, 0);
		DrawMap(Car.colMap, Race.trackSize, Race.trackSize, 1);
		// DrawMap adds no colliders, so the fresh tiles need them again for further editing.
		CreateColliders();
		if (showInvisible) {
			ShowInvisibleGO();
		}
		else {
			HideInvisibleGO();
		}
		TextShow("CHANGED OK!");
	}
	
	private void TextShow(string text) {
		textCount = 100;
		textShow = text;
	}

	/// <summary>
	/// Each cell is sampled by a ray from height 4*TY going down 8*TY. Cells with no hit, or with a
	/// name matching no prefab, stay 0. Pencil tiles are named "tile_N", so they are found only if
	/// prefab names follow that pattern.
	/// </summary>
	private int[][] TileFinder(int columns, int rows, int layer) {
		int tileSizeX = Race.TILE_SIZE_X;
		int tileSizeY = Race.TILE_SIZE_Y;
		Vector3 tilePos = Vector3.zero;
		RaycastHit hit;
		float tileY = Race.TILE_SIZE_Y*4;
		LayerMask targetLayer;
		if (layer == 0) {
			targetLayer = visibleLayer;
		}
		else {
			targetLayer = invisibleLayer;
		}
		
		int[][] mapArray = new int[columns][];

		for (int i = 0; i < columns; i++) {
			mapArray[i] = new int[rows];
			for (int k = 0; k < rows; k++) {
				tilePos.Set(i*tileSizeX + tileSizeX/2, tileY, -k*tileSizeY - tileSizeX/2);
				if (Physics.Raycast(tilePos, Vector3.down, out hit, Race.TILE_SIZE_Y*8, targetLayer)) {
					for (int m = 0; m < tile.Length; m++) {
						if (hit.transform.name == tile[m].name) {
							mapArray[i][k] = m;
							break;
						}
					}
				}
			}
		}
		return mapArray;
	}
	
	/// <summary>
	/// Writes row by row, the transpose of the [column][row] storage, with a comma after every
	/// value. ":" separates the track grid from colMap, and ":." ends the file; for a 2x2 track the
	/// first part reads t00,t10,t01,t11,.
	/// </summary>
	private void SaveToFile(string path) {
		var stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
		var file = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8);
		
		int columns = Race.trackSize;
		int rows = Race.trackSize;

		for (int i = 0; i < rows; i++) {
			for (int k = 0; k < columns; k++) {
				file.Write(track[k][i]+",");
			}
		}
		file.Write(":");
		for (int i = 0; i < rows; i++) {
			for (int k = 0; k < columns; k++) {
				file.Write(Car.colMap[k][i]+",");
			}
		}
		file.Write(":.");

		file.Close();
		file.Dispose();
		stream.Dispose();
		TextShow("SAVED OK!");
	}
	
	/// <summary>
	/// The countdown drops once per OnGUI call, which can run several times a frame; at zero the
	/// message is cleared.
	/// </summary>
	public void OnGUI() {
		if (textCount > 0) {
			GUI.Label(new Rect(10, 10, 500, 500), textShow);
			textCount--;
		}
		if (textCount == 0) {
			textShow = string.Empty;
		}
	}
}

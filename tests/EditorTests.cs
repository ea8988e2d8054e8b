// The track editor of the non-release build, on a copy of the tracks in a scratch folder.
using System.IO;
using UnityEngine;
using Xunit;
using static RaceTests;

/// <summary>
/// Each test makes its own scratch copy of the tracks through EditorRace, so saving in the editor
/// writes into that copy and never into the Assets/Resources folder under Play.Src that every test
/// copies from.
/// </summary>
public class EditorTests
{
	/// <summary>
	/// Looked up anew on every use, so after a restart it gives the Map component of the current
	/// run and not one left from an earlier run.
	/// </summary>
	static Map Map => GameObject.Find("Map").GetComponent<Map>();

	// A time trial on track 0 of a scratch copy of the tracks, in the non-release build; gives the folder.
	static string EditorRace()
	{
		// Only the files of Assets/Resources are copied into the new temporary folder; Play.ToMenu
		// makes that folder the current directory, so the game's tracks and any saved track are
		// those of the copy.
		string folder = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(folder, "Assets", "Resources"));
		foreach (string track in Directory.GetFiles(Path.Combine(Play.Src, "Assets", "Resources")))
			File.Copy(track, Path.Combine(folder, "Assets", "Resources", Path.GetFileName(track)));
		// releaseBuild: false selects the non-release build, whose editor these tests drive.
		Play.ToMenu(releaseBuild: false, folder: folder);
		TimeTrial();
		Started();
		Play.Run("wait 20");
		return folder;
	}

	// The cell under the middle of the screen.
	static (int x, int y) Pointed()
	{
		// The pointer goes to the middle of a 1024×768 screen; the column is the truncated camera
		// x divided by TILE_SIZE_X and the row is the truncated −z divided by TILE_SIZE_Y, because
		// the track lies along negative z. With both tile sizes at 32, a camera at x 840, z −1670
		// gives cell (26, 52).
		Play.Run("mouse 512 384");
		Vector3 p = Camera.main.transform.position;
		return ((int)p.x / Race.TILE_SIZE_X, (int)-p.z / Race.TILE_SIZE_Y);
	}

	[Fact]
	public void EditorPausesTheRaceAndMovesTheCamera()
	{
		EditorRace();
		// E opens the editor: the race pauses and the camera switches to its editor state.
		Assert.Contains("Map: EDITOR ON", Play.Run("press E"));
		Assert.True(Race.pauseApl);
		Assert.Equal(CamStates.inLevelEditor, MainCamera.camState);
		float carX = Player.carX;
		Vector3 camera = Camera.main.transform.position;
		// Five frames of D and three of W move the camera exactly 50 in x and 30 in z, 10 per
		// frame, while the paused kart's x stays the same.
		Play.Run("hold D 5", "hold W 3");
		Assert.Equal(carX, Player.carX);
		Assert.Equal(camera.x + 50, Camera.main.transform.position.x);
		Assert.Equal(camera.z + 30, Camera.main.transform.position.z);
		float size = Camera.main.orthographicSize;
		// Shift with one wheel step down zooms out, raising the orthographic size by 20; it does
		// not change the selected tile, so no "Tile:" text is shown.
		Assert.DoesNotContain("Tile:", Play.Run("wheel -1 LeftShift"));
		Assert.Equal(size + 20, Camera.main.orthographicSize);

		Assert.Contains("Map: EDITOR OFF", Play.Run("press E"));
		Assert.False(Race.pauseApl);
		// Five frames after E closes the editor the kart has moved, so the pause was released.
		Play.Run("wait 5");
		Assert.NotEqual(carX, Player.carX);
	}

	[Fact]
	public void WheelSelectsLeftButtonPaintsRightButtonPicks()
	{
		EditorRace();
		Play.Run("press E");
		var (x, y) = Pointed();
		// Both layers of the pointed cell: Map.track is the visible layer and Car.colMap the
		// collision layer.
		int visible = Map.track[x][y], collision = Car.colMap[x][y];
		Assert.Contains("EditorTileText: Tile: 1", Play.Run("wheel 1"));
		// While invisible tiles are shown, painting tile 1 writes only the collision layer,
		// leaving the visible one as it was.
		Play.Run("click");
		Assert.Equal(1, Car.colMap[x][y]);
		Assert.Equal(visible, Map.track[x][y]);
		Assert.Equal("tile_1", GameObject.Find("Invisible").transform.GetChild(Race.trackSize * Race.trackSize - 1).name);

		// Once invisible tiles are hidden, the next wheel step selects tile 2 and painting writes
		// the visible layer; the collision value painted before stays 1.
		Assert.Contains("Map: HIDE INVISIBLE", Play.Run("press I"));
		Play.Run("wheel 1", "click");
		Assert.Equal(2, Map.track[x][y]);
		Assert.Equal(1, Car.colMap[x][y]);

		// Three more wheel steps go from 2 to 5. A right click picks the pointed cell's tile from
		// the layer on show: 2 from the visible layer while invisible tiles are hidden, 1 from the
		// collision layer once they are shown.
		Assert.Contains("EditorTileText: Tile: 5", Play.Run("wheel 1", "wheel 1", "wheel 1"));
		Assert.Contains("EditorTileText: Tile: 2", Play.Run("rclick"));
		Assert.Contains("Map: SHOW INVISIBLE", Play.Run("press I"));
		Assert.Contains("EditorTileText: Tile: 1", Play.Run("rclick"));
		// The cell's collision value was not 1 before painting, so the 1 picked is the painted
		// value.
		Assert.NotEqual(1, collision);
		Assert.Contains("EditorTileText: Tile: 1", Play.Run("hold A 150", "rclick"));
	}

	[Fact]
	public void ChangesAreAppliedSavedAndLoadedAgain()
	{
		string folder = EditorRace();
		Play.Run("press E");
		var (x, y) = Pointed();
		Play.Run("wheel 1", "click", "press I", "wheel 1", "click");
		// C applies the edits to the running race; Shift+C then writes track0.txt into the scratch
		// folder.
		Assert.Contains("Map: CHANGED OK!", Play.Run("press C"));
		Assert.Equal(2, Map.track[x][y]);
		Assert.Equal(1, Car.colMap[x][y]);
		Assert.Equal(96, Car.colMap[33][52]);

		Assert.Contains("Map: SAVED OK!", Play.Run("press LeftShift+C"));
		string saved = File.ReadAllText(Path.Combine(folder, "Assets", "Resources", "track0.txt"));
		// The saved text is parsed back with the same reader as the game: layer 0 must hold the
		// visible 2 and layer 1 the collision 1 at the pointed cell.
		Assert.Equal(2, LayerEvents.MapToIntArray(saved, Race.trackSize, Race.trackSize, 0)[x][y]);
		Assert.Equal(1, LayerEvents.MapToIntArray(saved, Race.trackSize, Race.trackSize, 1)[x][y]);

		// E closes the editor, Space pauses and Escape leaves the race; waiting for initFinished
		// to drop lets the old race end before a new time trial starts, whose map must again hold
		// the painted cells.
		Play.Run("press E", "press Space", "press Escape");
		Until(() => !Race.initFinished);
		TimeTrial();
		Until(() => Race.initFinished);
		Assert.Equal(2, Map.track[x][y]);
		Assert.Equal(1, Car.colMap[x][y]);
	}
}

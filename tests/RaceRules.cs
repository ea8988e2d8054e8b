// The rules the races rest on: GameMath (angles, lap timer, best lap) and LayerEvents (track text, cell types, grid).
using UnityEngine;
using Xunit;

/// <summary>
/// These call GameMath and LayerEvents directly, with no game run; only the lap timer reads
/// Time.deltaTime, through Application.targetFrameRate.
/// </summary>
public class RaceRules
{
	[Fact]
	public void TrigIsScaledBy1000AndTakesAnyWholeAngle()
	{
		// Results are scaled by 1000 and whole, so cos 45 is 707. Any angle reduces modulo 360:
		// 540 acts as 180, −90 as 270, 450 as 90, and −315 − 360 + 180 = −495 as 225, whose sine
		// gives −707.
		Assert.Equal(1000, GameMath.cos(0));
		Assert.Equal(-1000, GameMath.cos(540));
		Assert.Equal(-1000, GameMath.sin(-90));
		Assert.Equal(1000, GameMath.sin(450));
		Assert.Equal(707, GameMath.cos(-45));
		Assert.Equal(-707, GameMath.sin(-315 - 360 + 180));
	}

	[Fact]
	public void StickAngleIsTheFullAngleSnappedToTheCarsSteps()
	{
		// The quadrant angle goes to the quadrant set by the signs of the stick's offsets from its
		// centre, 45 becoming 45, 225, 135 or 315.
		Assert.Equal(45, GameMath.GetFullAngleFromQuadrant(45, 10, 10, 0, 0));
		Assert.Equal(225, GameMath.GetFullAngleFromQuadrant(45, -10, -10, 0, 0));
		Assert.Equal(135, GameMath.GetFullAngleFromQuadrant(-45, -10, 10, 0, 0));
		Assert.Equal(315, GameMath.GetFullAngleFromQuadrant(-45, 10, -10, 0, 0));
		// Angles snap to the nearest multiple of 15, wrapping at 360: 8 goes to 15 and 353 to 360,
		// which is 0.
		Assert.Equal(0, GameMath.GetCarAngleFromAngle(353));
		Assert.Equal(15, GameMath.GetCarAngleFromAngle(8));
		// A 3-4-5 triangle: from (1, 1) to (4, 5) is 3 across and 4 up.
		Assert.Equal(5, GameMath.getDistance(1, 1, 4, 5));
	}

	[Fact]
	public void LapTimerCarriesTenthsIntoSecondsAndSecondsIntoMinutes()
	{
		// At 10 frames a second each call adds one tenth to the row chosen by the second argument.
		// Rows hold tenths, seconds, minutes: 1'59"9 plus a tenth carries twice to 2'0"0, and
		// twelve tenths from zero make 0'1"2.
		Application.targetFrameRate = 10;
		sbyte[][] lapTime = { new sbyte[3], new sbyte[] { 9, 59, 1 } };
		GameMath.lapTimerCount(lapTime, 1);
		Assert.Equal(new sbyte[] { 0, 0, 2 }, lapTime[1]);
		for (int i = 0; i < 12; i++)
			GameMath.lapTimerCount(lapTime, 0);
		Assert.Equal(new sbyte[] { 2, 1, 0 }, lapTime[0]);
	}

	[Fact]
	public void BestTimeIsTakenWhenUnsetOrFaster()
	{
		// An all-zero best counts as unset, so lap 0 (0'30"5) is taken. Lap 2 (1'10"0) is slower
		// and is refused, leaving best unchanged; lap 1 (0'30"4) is faster by a tenth and replaces
		// it.
		sbyte[][] lapTime = { new sbyte[] { 5, 30, 0 }, new sbyte[] { 4, 30, 0 }, new sbyte[] { 0, 10, 1 } };
		sbyte[] best = new sbyte[3];
		Assert.True(GameMath.getBestTime(lapTime, 0, best));
		Assert.Equal(lapTime[0], best);
		Assert.False(GameMath.getBestTime(lapTime, 2, best));
		Assert.Equal(new sbyte[] { 5, 30, 0 }, best);
		Assert.True(GameMath.getBestTime(lapTime, 1, best));
		Assert.Equal(new sbyte[] { 4, 30, 0 }, best);
	}

	[Fact]
	public void MapTextGivesBothLayersColumnFirst()
	{
		// Rows end at newlines, ":" ends a layer and "." ends the text, and results are indexed
		// [column][row]. Layer 1's second row gives only 10 and 11, so its third column reads 0
		// there.
		string text = "1,2,3,\n4,5,6,:\n7,8,9,\n10,11,:.";
		int[][] visible = LayerEvents.MapToIntArray(text, 3, 2, 0);
		int[][] collision = LayerEvents.MapToIntArray(text, 3, 2, 1);
		Assert.Equal(new[] { 1, 4 }, visible[0]);
		Assert.Equal(new[] { 3, 6 }, visible[2]);
		Assert.Equal(new[] { 8, 11 }, collision[1]);
		Assert.Equal(new[] { 9, 0 }, collision[2]);
	}

	[Fact]
	public void CellTypesOfWallCheckpointsFinishAndDiagonal()
	{
		// Cells are map[column][row] at 32×32, with positions going down in negative y: (5, −5) is
		// cell [0][0], 79; (5, −40) is [0][1], 98; (40, −5) is [1][0], 100; (40, −40) is [1][1],
		// 96; (70, −40) is [2][1], 48.
		int[][] map = { new[] { 79, 98 }, new[] { 100, 96 }, new[] { 55, 48 }, new[] { 58 } };
		Assert.Equal(2, LayerEvents.getCellTypeFromPosition(map, 5, -5, 32, 32));
		Assert.Equal(3, LayerEvents.getCellTypeFromPosition(map, 5, -40, 32, 32));
		Assert.Equal(4, LayerEvents.getCellTypeFromPosition(map, 40, -5, 32, 32));
		Assert.Equal(5, LayerEvents.getCellTypeFromPosition(map, 40, -40, 32, 32));
		Assert.Equal(0, LayerEvents.getCellTypeFromPosition(map, 70, -40, 32, 32));
		// 55: grass above the diagonal from bottom-left to top-right of the tile, road below it
		Assert.Equal(1, LayerEvents.getCellTypeFromPosition(map, 66, -2, 32, 32));
		Assert.Equal(0, LayerEvents.getCellTypeFromPosition(map, 94, -30, 32, 32));
		// 58: the other way round, road above the diagonal, grass below it
		Assert.Equal(0, LayerEvents.getCellTypeFromPosition(map, 98, -2, 32, 32));
		Assert.Equal(1, LayerEvents.getCellTypeFromPosition(map, 126, -30, 32, 32));
	}

	[Fact]
	public void GridPositionsComeFromGridCheckpointAndFinishCells()
	{
		// Each position is a cell's corner, column × 32 and −row × 32, taken from the cells 118,
		// 119, 96 and 124: (64, 0) is cell [2][0], (32, −32) is [1][1], (64, −64) is [2][2] and
		// (32, −64) is [1][2].
		int[][] map = { new[] { 0, 0, 0 }, new[] { 0, 119, 96 }, new[] { 118, 0, 124 } };
		int[][] grid = LayerEvents.getGridPositions(map, 3, 3, 32, 32);
		Assert.Equal(new[] { 64, 0 }, grid[0]);
		Assert.Equal(new[] { 32, -32 }, grid[1]);
		Assert.Equal(new[] { 64, -64 }, grid[6]);
		Assert.Equal(new[] { 32, -64 }, grid[8]);
	}
}

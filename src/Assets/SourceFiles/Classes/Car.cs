/*
 * Simulates one car on a tile-based track. It keeps position in carX/carZ and copies it to the
 * transform, and reads cell types from a collision map shared by every instance. moveCar runs a
 * frame of driving: speed, steering, surface limits, wall bounces, lap checkpoints, skid marks,
 * tires and sounds. autoDrive and overTake choose CPU input for moveCar, and checkCol compares
 * this car's probe points with another car's. Speed is a whole number plus a thousandths
 * remainder. The facing heading (angle) is separate from the travel heading (realAngle), which
 * lags behind it.
 */
using System;
using UnityEngine;

public class Car : MonoBehaviour
{

	/// <summary>
	/// When true, Init rebuilds the static colMap from Map.map, and every Car reads that one map.
	/// </summary>
	public static	bool			loadMap			= true;
	/// <summary>
	/// These stats are static, so all Car instances share one set, and the latest Init with type 0
	/// or 1 overwrites them for everyone.
	/// </summary>
	static public	short 			maxSpeed;
	static public	short 			maxSpdOnGrass;
	static public	short 			maxSpdOnSand;
	
	/// <summary>
	/// Multiplier on tireForwardAngle when spinning the tire meshes.
	/// </summary>
	static public	sbyte		  	tireSpeed		= 4;
	static public	short 			accelVal;
	static public	short 			brakeSpeed;
	static public	float 			steerSpeed;
	static public	float 			gripVal;
	static public	short 			weakBrakeVal;
	static public	short 			strongBrakeVal;
	
    /// <summary>
    /// Pitch of sounds[0] is startEnginePitch + speed / enginePitchDivisor; e.g. speed 19 gives 1.5
    /// + 1.9 = 3.4.
    /// </summary>
    static public 	float 			startEnginePitch= 1.5f;
    static public 	float 			enginePitchDivisor= 10;

	/// <summary>
	/// Garage spawn area: X is drawn between garageMinX and garageMaxX, and each car id sits
	/// garageZCarInterval further along Z.
	/// </summary>
	static public	int 			garageMaxX		= -304;
	static public	int 			garageMinX		= -336;
	static public	int 			garageZStart	= -480;
	static public 	int 			garageZCarInterval = 80;
	/// <summary>
	/// When the player car passes below this Z while leaving the garage, the menu transition
	/// advances.
	/// </summary>
	static public 	int 			plCarZExitGarage = -1000;
	
	public 			bool			cpuControl = true;
	public 			bool			vibrate = false;
	/// <summary>
	/// Per-frame displacement along X and Z, from speed and horizMove projected on realAngle.
	/// </summary>
	public 			sbyte			speedX;
	public 			sbyte			speedY;
	
	/// <summary>
	/// angle is the heading the car faces and is drawn with, and realAngle is the heading it
	/// travels along, catching up to angle in 15-degree steps. nextAngle is the target heading
	/// taken from a track cell. moveCar keeps angle and realAngle in 0..359.
	/// </summary>
	private 		short 			angle = 0;
	private 		short 			realAngle = 0;
	private 		short 			nextAngle = 0;

	/// <summary>
	/// Accumulates toward ±gripVal; each time it gets there, realAngle turns another 15 degrees.
	/// </summary>
	private 		float 			steerTime = 0f;
	
	/// <summary>
	/// overtk counts down while an overtaking steer is forced, overtkSteer is the forced steer
	/// value (1 or 2), and overtkBrake cuts acceleration.
	/// </summary>
	private 		sbyte 			overtk    = 0;
	private 		bool			overtkBrake = false;
	private 		sbyte 			overtkSteer = 0;
	/// <summary>
	/// Fractional parts: subSpeed holds thousandths of a speed unit, and subSteer holds scaled time
	/// toward steerSpeed.
	/// </summary>
	private 		float 			subSpeed = 0;
	private 		float 			subSteer = 0;
	
	/// <summary>
	/// Speed saved at the start of checkCol, before any collision change, so the wall-hit sound and
	/// other cars use the value from before the hit.
	/// </summary>
	private 		short 			oldSpeed = 0;
	private 		short 			speed = 0;
	private 		sbyte 			lap = 1;
	/// <summary>
	/// Lap progress: -1 before the first crossing of a type 5 or 8 cell, then 0, 1, 2 as types 3/6
	/// and then 4/7 are crossed.
	/// </summary>
	private 		sbyte 			checkPoint = -1;
	/// <summary>
	/// Last positive cell id that autoDrive saw ahead, kept when the look-ahead lands on a cell of
	/// 0 or less.
	/// </summary>
	private 		short 			autoDCell = 0;
	/// <summary>
	/// 0, 1 or 2, set from the cell types under the probes; 1 caps speed at maxSpdOnGrass and 2 at
	/// maxSpdOnSand.
	/// </summary>
	private 		sbyte 			surface = 0;

    /// <summary>
    /// Copied from Race.mode in Init; mode 4 limits CPU cars, and mode 3 changes how MoveToGrid
    /// ends.
    /// </summary>
    static private  short           mode = 0;

    static public 	int[][]			colMap;
    
	/// <summary>
	/// Probe points stored as {x, z, cell type}: up and down sit 8 units ahead of and behind the
	/// car along angle, left and right 6 units to the sides. moveCar fills them and checkCol
	/// compares them with another car's.
	/// </summary>
	private 		int[] 			leftCol = new int[3];
	private 		int[] 			upCol = new int[3];
	private 		int[] 			rightCol = new int[3];
	private 		int[] 			downCol = new int[3];
	/// <summary>
	/// One flag per other car number, true while that car was touching this one on the last
	/// checkCol call for it.
	/// </summary>
	private 		bool[] 			otherCarCol = new bool[6];
	
	/// <summary>
	/// Last x, z and angle where no probe touched a type 2 cell and no car was in contact; hits
	/// move the car back to this x and z.
	/// </summary>
	private 		float[] 		lastSecurePos = new float[3];

	/// <summary>
	/// Sideways velocity from wall and car contacts, decaying toward 0 and clamped to ±maxSpeed/2.
	/// </summary>
	private 		float 			horizMove = 0;
	
	/// <summary>
	/// Ring of 10 skid segments, newest first; each row is {left start x, z, left end x, z, right
	/// start x, z, right end x, z}.
	/// </summary>
	public 			int[][] 		skid = new int[10][];
	private 		bool 			recordSkid = false;
	
	/// <summary>
	/// While true, moveCar ignores acceleration and overTake returns at once.
	/// </summary>
	public			bool			onGrid = true;
	/// <summary>
	/// Init sets this to 50..59, and autoDrive lifts off when a roll in 0..99 is at least this, so
	/// higher values brake less often.
	/// </summary>
	public 			int 			skillLevel = 0;
	
	public			float 			carX;
	public			float 			carZ;
	
	/// <summary>
	/// Unless this is set, Init hides the car and returns early.
	/// </summary>
	public 			bool			isRacing = false;
	
	Animation						anim;
	/// <summary>
	/// Tire meshes; the first two also turn with steer.
	/// </summary>
	public 			Transform[] 	tires;
	float 							tireForwardAngle;
	
	/// <summary>
	/// Indices used: 0 has its pitch follow speed, 1 plays while skid marks are recorded, 2 on
	/// surface 1 or 2, 3 on a wall hit, 4 on car contact.
	/// </summary>
	public 			AudioSource[] 	sounds;

	/// <summary>
	/// Only for a non-CPU car: after aSteerTime milliseconds without steering input, moveCar picks
	/// steer from the track cell ahead. The counter is static and shared by all cars.
	/// </summary>
	public 			bool			assistedSteer = false; // steering help;
	static public int 				aSteerTimeCount = 0; // steering help;
	static public int 				aSteerTime		= 300;
	
	/// <summary>
	/// Prepares a car for a race: shows it, loads the shared map, resets per-race state and sets
	/// the shared stats for type 0 or 1. Any other type leaves the stats as they were.
	/// </summary>
	public void Init (int type) {
				
		if(!isRacing)
		{
			SetVisibility(false);
			return;
		}
		
		
		SetVisibility(true);
		if(loadMap)
		{
			colMap = LayerEvents.MapToIntArray(Map.map, Race.trackSize, Race.trackSize, 1);
		}
        mode = Race.mode;
		angle = 0;
		realAngle = 0;
		speed = 0;
		subSpeed = 0;
		subSteer = 0;
		horizMove = 0;
		lap = 1;
		checkPoint	= -1;
	    // Random.Range with int bounds excludes the upper bound, giving 50..59.
	    skillLevel	= Mathf.Abs(UnityEngine.Random.Range(50, 60));

		// Entries that moveCar never overwrites keep -1 in every slot.
		for(int i = 0; i < skid.Length; i++)
		{
			skid[i] = new int[8];

			for(int k = 0; k < skid[i].Length; k++)
			{
				skid[i][k] = -1;
			}
		}

		for(int i = 0; i < tires.Length; i++)
		{
			tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y, transform.eulerAngles.z);
		}
		
		if(type==0)
		{
			maxSpeed = 19;
			accelVal = 1000;
			maxSpdOnGrass = 10;
			maxSpdOnSand = 8;
			weakBrakeVal = 10;
			strongBrakeVal = 6;
			brakeSpeed = 1800;
			steerSpeed = 1.3f;
			gripVal = 1.6f;
		}
		if(type==1)
		{
			maxSpeed = 22;
			accelVal = 1200;
			maxSpdOnGrass = 12;
			maxSpdOnSand = 9;
			weakBrakeVal = 14;
			strongBrakeVal = 8;
			brakeSpeed = 2100;
			steerSpeed = 1.195f;
			gripVal = 1.59f;
		}
		// The steering animation is frozen at speed 0, and moveCar seeks its time to show a pose.
		anim = GetComponentInChildren<Animation>().animation;	
		anim[anim.clip.name].speed = 0;

		sounds[0].Play();
		sounds[0].pitch = 1;
	}

	/// <summary>
	/// Advances the car one frame. accel asks for acceleration; steer is 0 for none, 1 to raise
	/// angle and 2 to lower it. The transform gets the position from before this call's movement,
	/// so the drawn position trails carX/carZ by one call.
	/// </summary>
	public void moveCar(bool accel, int steer) {

		vibrate = false;
		transform.position = new Vector3(carX, 0, carZ);

		// GameMath.sin and cos results are divided by 1000 throughout, so the code treats them as
		// thousandths.
		upCol[0] = (int)(carX + 8 * GameMath.cos(angle) / 1000);
		upCol[1] = (int)(carZ + 8 * GameMath.sin(angle) / 1000);
		downCol[0] = (int)(carX - 8 * GameMath.cos(angle) / 1000);
		downCol[1] = (int)(carZ - 8 * GameMath.sin(angle) / 1000);
		leftCol[0] = (int)(carX + 6 * GameMath.cos(angle + 90) / 1000);
		leftCol[1] = (int)(carZ + 6 * GameMath.sin(angle + 90) / 1000);
		rightCol[0] = (int)(carX + 6 * GameMath.cos(angle - 90) / 1000);
		rightCol[1] = (int)(carZ + 6 * GameMath.sin(angle - 90) / 1000);
		
		if(!cpuControl && assistedSteer)
		{
			// Any steer input, or a touched stick with analog enabled, restarts the idle timer.
			if(steer!= 0 || (MainMenu.analogOn && Race.touchedStick))
			{
				aSteerTimeCount = 0;
			}
			else if(aSteerTimeCount < aSteerTime)
			{
				aSteerTimeCount += (int) (Time.deltaTime * 1000);
			}
			else
			{
				// The look-ahead point is |speed| * 150 / TILE_SIZE_X units ahead in integer
				// arithmetic, the same formula autoDrive uses.
				steer = GetSteerFromCell(LayerEvents.getCellFromPosition(colMap, 
						(int)carX + GameMath.abs(speed) * 150/Race.TILE_SIZE_X * GameMath.cos(angle) / 1000,
						(int)carZ + GameMath.abs(speed) * 150/Race.TILE_SIZE_X * GameMath.sin(angle) / 1000,
						Race.TILE_SIZE_X, Race.TILE_SIZE_Y));
			}
		}
		
		upCol[2] = LayerEvents.getCellTypeFromPosition(colMap, upCol[0], upCol[1], Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		downCol[2] = LayerEvents.getCellTypeFromPosition(colMap, downCol[0], downCol[1], Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		leftCol[2] = LayerEvents.getCellTypeFromPosition(colMap, leftCol[0], leftCol[1], Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		rightCol[2] = LayerEvents.getCellTypeFromPosition(colMap, rightCol[0], rightCol[1], Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		
		// Later checks win: type 9 on any probe gives 2, otherwise any of 1/6/7/8 gives 1,
		// otherwise any of 0/3/4/5 gives 0. If every probe is type 2, surface keeps its last
		// value.
		if((upCol[2] == 0 || (upCol[2] > 2 && upCol[2] < 6) || (downCol[2] == 0 || (downCol[2] > 2 && downCol[2] < 6) ||
					(leftCol[2] == 0 || (leftCol[2] > 2 && leftCol[2] < 6) || (rightCol[2] == 0 || rightCol[2] > 2 && rightCol[2] < 6))))) {
			surface = 0;
		}
		
		if((upCol[2] == 1  || (upCol[2] > 5 && upCol[2] < 9) || (downCol[2] == 1  || (downCol[2] > 5 && downCol[2] < 9) ||
					(leftCol[2] == 1  || (leftCol[2] > 5 && leftCol[2] < 9) ||(rightCol[2] == 1 || rightCol[2] > 5 && rightCol[2] < 9))))) {
			surface = 1;
		}
		
		if(upCol[2] == 9 || downCol[2] == 9 || leftCol[2] == 9 || rightCol[2] == 9) {
			surface = 2;
		}
		
		// While overtk is positive, the overtaking state from overTake overrides the caller's
		// input.
		if(overtkBrake) {
			accel = false;
		}
		if(overtkSteer == 1 && overtk > 0) {
			steer = 1;
		} else if(overtkSteer == 2 && overtk > 0) {
			steer = 2;
		}
		
		if(overtk > 0) {
			// The countdown shrinks faster at higher speed; e.g. speed 16 with a scaled frame of
			// 0.5 subtracts 1 + 2 = 3.
			overtk -= (sbyte)(1 + (int)((speed / 4) * Time.deltaTime * Race.DELTA_T_MULTIPLIER));
		}
		// Cars on the grid cannot accelerate, though the braking below still applies.
		if(onGrid) {
			accel = false;
		}
		

		// Speed
		if(speed < maxSpeed && accel) {
			// Acceleration adds to the thousandths; e.g. accelVal 1000 with a scaled frame of 2.5
			// adds 2500, which the loops below turn into +2 speed with 500 left.
			subSpeed += accelVal * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		}

		// Without acceleration, speed decays toward zero from either direction at brakeSpeed.
		if(!accel) {
			if(speed > 0) {
				subSpeed -= brakeSpeed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			if(speed < 0) {
				subSpeed += brakeSpeed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
		}
		
		// Snaps to a full stop once the total is within one unit; e.g. speed 0 with subSpeed 800
		// gives 800 ≤ 1000.
		if(!accel && GameMath.abs((int)(speed * 1000 + subSpeed)) <= 1000) {
			subSpeed = 0;
			speed = 0;
		}
		
		// Carries whole units between subSpeed and speed.
		while(subSpeed > 1000) {
			speed++;
			subSpeed -= 1000;
		}
		while(subSpeed < 0) {
			speed--;
			subSpeed += 1000;
		}
		// CPU cars in mode 4 skip this cap because the tighter one below applies to them.
		if(GameMath.abs(speed) > maxSpeed) {
			
			if(mode!= 4 || !cpuControl)
			{
				if(speed > 0) {
					speed = maxSpeed;
				}
				else {
					speed = (sbyte)-maxSpeed;
				}
			}
		}
		// E.g. type 0 with maxSpeed 19 limits these cars to ±9.
		if(GameMath.abs(speed) > maxSpeed - 10 && mode == 4 && cpuControl) {
			if(speed > 0) {
				speed = (sbyte)(maxSpeed - 10);
			} else {
				speed = (sbyte)-(maxSpeed - 10);
			}
		}

		// Steer
		if(steer == 2 && speed != 0) {
			// Steering only builds while moving. Once subSteer passes ±steerSpeed, angle moves one
			// 15-degree step; type 0 needs 1.3 scaled time units per step.
			subSteer -= Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		}
		if(steer == 1 && speed != 0 ) {
			subSteer += Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		}
		
			if(subSteer <= -steerSpeed) {
				angle -= 15;
				subSteer = 0;
			}
			if(subSteer >= steerSpeed) {
				angle += 15;
				subSteer = 0;
			}
		
		// Limits
		if(upCol[2] != 2 && downCol[2] != 2 && leftCol[2] != 2 && rightCol[2] != 2 &&
		   !otherCarCol[0] && !otherCarCol[1] && !otherCarCol[2] && !otherCarCol[3] && !otherCarCol[4] && !otherCarCol[5]) {
			// The safe position only updates while no probe touches a type 2 cell and no other car
			// is in contact.
			lastSecurePos[0] = carX;
			lastSecurePos[1] = carZ;
			lastSecurePos[2] = angle;
		}
		
		// Surface Speed
		if(surface == 1 && speed > maxSpdOnGrass) {
			// Above the surface limit, the car slows at twice (surface 1) or three times (surface
			// 2) brakeSpeed, and any overtake is dropped.
			subSpeed -= 2 * brakeSpeed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			overtk = 0;
		}
		if(surface == 2 && speed > maxSpdOnSand) {
			subSpeed -= 3 * brakeSpeed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			overtk = 0;
		}
		
		// A front hit, or a rear hit while reversing, puts the car back at the safe position and
		// reverses part of its speed; e.g. speed 15 becomes 15 * -2 / 5 = -6.
		if(upCol[2] == 2 || (downCol[2] == 2 && (speed < 0 || (speed == 0 && subSpeed < 0)))) {
			vibrate = true;
			carX = lastSecurePos[0];
			carZ = lastSecurePos[1];
			speed = (sbyte)(speed * -2 / 5);
			overtk = 0;
		}
		// A stopped car touching a type 2 cell behind or ahead gets one unit of speed away from
		// it.
		if(downCol[2] == 2 && speed == 0) {
			speed = 1; // give a push on itself
		}
		if(upCol[2] == 2 && speed == 0) {
			speed = -1; // give a push on itself
		}
		
		// Side contact pushes the car sideways by 4 per scaled time unit, the sign set by the
		// touched side. Without contact, horizMove falls back toward 0 at 2 per unit.
		if(rightCol[2] == 2 || leftCol[2] == 2) {
			if(speed >= 3) {
				subSpeed -= 10 * Time.deltaTime * Race.DELTA_T_MULTIPLIER; // so it doesn't stuck or push
			}
			if(rightCol[2] == 2) {
				horizMove += 4 * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			if(leftCol[2] == 2) {
				horizMove -= 4 * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			overtk = 0;
		} else {
			if(horizMove > 0) {
				horizMove -= 2 * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			if(horizMove < 0) {
				horizMove += 2 * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
		}
		
		// E.g. maxSpeed 19 clamps horizMove to ±9 (integer division).
		if(GameMath.abs((int)horizMove) > (maxSpeed / 2)) {
			if(horizMove > 0) {
				horizMove = (sbyte)(maxSpeed / 2);
			} else {
				horizMove = (sbyte)-(maxSpeed / 2);
			}
		}
		
		// check point
		if(upCol[2] == 5 || upCol[2] == 8)
		{
			// A lap counts only after passing 3/6 and then 4/7. Any other crossing of 5/8 resets
			// progress to 0, so a skipped section must be driven again. lap stops growing once it
			// exceeds Race.lapQuantity.
			if(checkPoint == 2 && lap <= Race.lapQuantity)
			{
				checkPoint = 0;
				lap++;

				if(cpuControl)
				{
					Race.SetOverTkThisLap();
				}
			}
			else if(checkPoint == -1 && lap == 0)
			{
				checkPoint = 0;
			}
			else
				checkPoint = 0;
		}
		
		// Each stage only advances from the one before it, so crossing these cells out of order
		// changes nothing.
		if(upCol[2] == 3  || upCol[2] == 6)
		{
			if(checkPoint == 0)
				checkPoint = 1;
		}
		
		if(upCol[2] == 4 || upCol[2] == 7)
		{
			if(checkPoint == 1)
				checkPoint = 2;
		}
		
		// Steer Time
		if(speed != 0) {
			// Turns realAngle the shorter way round toward angle; e.g. angle 15 and realAngle 345
			// give -330, which falls in [-360, -180), so realAngle rises to 360 and wraps to 0.
			if((angle - realAngle) > 0 && (angle - realAngle) <= 180) {
				// maxSpeed / speed is integer division, so realAngle catches up faster at low
				// speed: maxSpeed 19 at speed 5 adds 3 per scaled unit, and at speed 19 it adds 1.
				steerTime += ((GameMath.abs(maxSpeed / speed))) * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			if((angle - realAngle) > 180 && (angle - realAngle) <= 360) {
				steerTime -= ((GameMath.abs(maxSpeed / speed))) * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			
			
			if((angle - realAngle) >= -180 && (angle - realAngle) < 0) {
				steerTime -= ((GameMath.abs(maxSpeed / speed))) * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
			if((angle - realAngle) < -180 && (angle - realAngle) >= -360) {
				steerTime += ((GameMath.abs(maxSpeed / speed))) * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
			}
		} else {
			// A stopped car aligns its travel heading with its facing at once.
			realAngle = angle;
		}
		
		// gripVal sets how long realAngle lags; e.g. 1.6 scaled time units per 15-degree step at a
		// rate of 1.
		if(steerTime >= gripVal)
		{
			realAngle += 15;
			steerTime = 0;
		} 
		if(steerTime <= -gripVal)
		{
			realAngle -= 15;
			steerTime = 0;
		}
		
		// skid lines
		if((GameMath.abs((int)horizMove) >= 4) && surface == 0) {
			recordSkid = true;
		}
		
		// A gap of 30 to 330 degrees between facing and travel counts as sliding: acceleration is
		// weakened and, on surface 0, skid marks are recorded.
		if((GameMath.abs(angle - realAngle) >= 30 && GameMath.abs(angle - realAngle) <= 330)) {
			if(speed > 0 && accel) {
				subSpeed -= ((maxSpeed*0.6f) * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			}
			if(speed < 0 && accel) {
				subSpeed += ((maxSpeed*0.6f) * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			}
			if(surface == 0) {
				recordSkid = true;
			}
		} else if(GameMath.abs((int)horizMove) < 4) {
			recordSkid = false;
		}
		if(surface == 1) {
			recordSkid = false;
		}
		
		// Shifts every segment down one slot, dropping the oldest, then writes the new start
		// points 14 units behind the side probes.
		if(recordSkid) {
			//shift skid cells
			for(int i = (skid.Length - 1); i > 0; i--) {
				for(int k = 0; k <= 7; k++) {
					skid[i][k] = skid[i-1][k];
				}
			}
			skid[0][0] = leftCol[0] - (14 * GameMath.cos(angle)) / 1000;
			skid[0][1] = leftCol[1] - (14 * GameMath.sin(angle)) / 1000;
			skid[0][4] = rightCol[0] - (14 * GameMath.cos(angle)) / 1000;
			skid[0][5] = rightCol[1] - (14 * GameMath.sin(angle)) / 1000;
		}
		// One correction each way is enough because moveCar changes each angle by at most 15 per
		// call.
		if(angle < 0)
			angle += 360;
		if(realAngle < 0)
			realAngle += 360;
				
		if(angle >= 360)
			angle -= 360;
		if(realAngle >= 360)
			realAngle -= 360;
	
		transform.eulerAngles = new Vector3(0, -angle, 0);


		// Travel uses realAngle, not angle, so the car keeps moving along its old heading while
		// the facing turns.
		speedX = (sbyte)((speed * GameMath.cos(realAngle)) / 1000);
		speedY = (sbyte)((speed * GameMath.sin(realAngle)) / 1000);
		if(horizMove != 0) {
			speedX += (sbyte)((horizMove * GameMath.cos(realAngle + 90)) / 1000);
			speedY += (sbyte)((horizMove * GameMath.sin(realAngle + 90)) / 1000);
		}
		if(recordSkid) {
			// The end points extend the start points by this frame's displacement.
			skid[0][2] = leftCol[0] + (int)(speedX * Time.deltaTime * Race.DELTA_T_MULTIPLIER) - (14 * GameMath.cos(angle)) / 1000;
			skid[0][3] = leftCol[1] + (int)(speedY * Time.deltaTime * Race.DELTA_T_MULTIPLIER) - (14 * GameMath.sin(angle)) / 1000;
			skid[0][6] = rightCol[0] + (int)(speedX * Time.deltaTime * Race.DELTA_T_MULTIPLIER) - (14 * GameMath.cos(angle)) / 1000;
			skid[0][7] = rightCol[1] + (int)(speedY * Time.deltaTime * Race.DELTA_T_MULTIPLIER) - (14 * GameMath.sin(angle)) / 1000;
		}
		
		carX += speedX * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		carZ += speedY * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		
		// Each pose time picks a frozen steering frame: 0 for straight, 0.0335 for steer 1, 0.067
		// for steer 2.
		switch(steer) {
		case 0:
			anim[anim.clip.name].time = 0;	
			break;
		case 1:
			anim[anim.clip.name].time = 0.0335f;	
			break;
		case 2:
			anim[anim.clip.name].time = 0.067f;	
			break;
		}
		anim.Play();

		tireForwardAngle += (speed * 2)* Time.deltaTime * Race.DELTA_T_MULTIPLIER;	//adjust turn

		if(tireForwardAngle > 360) {
			tireForwardAngle -= 360;
		}

		// Each tire is reset to the body's yaw, and the front two (i < 2) turn 25 degrees with
		// steer. Then each tire spins about its axis by tireForwardAngle * tireSpeed.
		for(int i = 0; i < tires.Length; i++) {
			tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y, transform.eulerAngles.z);
			if(i < 2)
			{
				switch(steer) {
				case 1:
					tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y - 25, transform.eulerAngles.z);
					break;
				case 2:
					tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y + 25, transform.eulerAngles.z);
					break;
				}
			}
			
			tires[i].Rotate(Vector3.down * tireForwardAngle * tireSpeed);
		}

        sounds[0].pitch = startEnginePitch + speed / enginePitchDivisor;
		if(recordSkid && !sounds[1].isPlaying) {
			sounds[1].Play();
		}
		if(!recordSkid && sounds[1].isPlaying) {
			sounds[1].Stop();
		}

		// Sound 2 starts on any non-zero surface and stops on surface 0 or when the car is
		// stopped.
		if(surface > 0 && !sounds[2].isPlaying) {
			sounds[2].Play();
		}

		if(surface == 0 || speed == 0) {
			if(sounds[2].isPlaying) {
				sounds[2].Stop();
			}
		}

		if(upCol[2] == 2 || downCol[2] == 2
				|| leftCol[2] == 2 || rightCol[2] == 2) {
			// The hit sound uses the speed from before the hit and plays only above maxSpeed / 5.
			// Its volume is oldSpeed / maxSpeed; e.g. 10 of 19 gives about 0.53.
			if(oldSpeed > (maxSpeed / 5) && !sounds[3].isPlaying) {
				sounds[3].volume = ((float)oldSpeed) / ((float)maxSpeed);
				sounds[3].Play();
			}
		}

		if(!sounds[4].isPlaying) {
			for(int i = 0; i < otherCarCol.Length; i++) {
				if(otherCarCol[i]) {
					sounds[4].Play();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Tests this car's probe points against another car's, each pair within a quarter tile on both
	/// axes. carNum indexes otherCarCol (6 slots). The move back to the safe position and the
	/// bounce happen only on the first call of a contact; while contact continues, only the small
	/// per-frame changes apply. It uses the probe positions from the last moveCar.
	/// </summary>
	public void checkCol(int[] otherUpCol, int[] otherDownCol, int[] otherLeftCol, int[] otherRightCol,
			int otherOldSpeed, int carNum) {
		oldSpeed = speed;



		bool hit = false;
		
		// Nose to nose: bounce back with 2/5 of the other car's old speed, reversed; e.g.
		// otherOldSpeed 10 gives -4.
		if((upCol[0] < (otherUpCol[0] + Race.TILE_SIZE_X / 4) && 
				upCol[0] > (otherUpCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(upCol[1] < (otherUpCol[1] + Race.TILE_SIZE_Y / 4) && 
				upCol[1] > (otherUpCol[1] - Race.TILE_SIZE_Y / 4) )) {
			hit = true;
			speed -= (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				speed = (sbyte)((otherOldSpeed * -2) / 5);
			}
		}
		// Nose into the other car's side, handled like nose to nose.
		if((upCol[0] < (otherLeftCol[0] + Race.TILE_SIZE_X / 4) && 
				upCol[0] > (otherLeftCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(upCol[1] < (otherLeftCol[1] + Race.TILE_SIZE_Y / 4) && 
				upCol[1] > (otherLeftCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(upCol[0] < (otherRightCol[0] + Race.TILE_SIZE_X / 4) && 
						upCol[0] > (otherRightCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(upCol[1] < (otherRightCol[1] + Race.TILE_SIZE_Y / 4)  && 
						upCol[1] > (otherRightCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			hit = true;
			speed -= (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				speed = (sbyte)((otherOldSpeed * -2) / 5);
			}
		}
		// Nose into the other car's rear: take 2/5 of its old speed, forward.
		if((upCol[0] < (otherDownCol[0] + Race.TILE_SIZE_X / 4) && 
				upCol[0] > (otherDownCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(upCol[1] < (otherDownCol[1] + Race.TILE_SIZE_Y / 4) && 
				upCol[1] > (otherDownCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			hit = true;
			speed -= (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				speed = (sbyte)((otherOldSpeed * 2) / 5);
			}
		}
		// Left Check
		if((leftCol[0] < (otherUpCol[0] + Race.TILE_SIZE_X / 4) && 
				leftCol[0] > (otherUpCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(leftCol[1] < (otherUpCol[1] + Race.TILE_SIZE_Y / 4) && 
				leftCol[1] > (otherUpCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(leftCol[0] < (otherDownCol[0] + Race.TILE_SIZE_X / 4) && 
						leftCol[0] > (otherDownCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(leftCol[1] < (otherDownCol[1] + Race.TILE_SIZE_Y / 4) && 
						leftCol[1] > (otherDownCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			// Left side touched by the other car's front or rear: sideways push of a third of its
			// old speed; e.g. 10 gives -3.
			hit = true;
			horizMove -= (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				horizMove = (sbyte)(-(otherOldSpeed / 3));
			}
		}
		if((leftCol[0] < (otherLeftCol[0] + Race.TILE_SIZE_X / 4) && 
				leftCol[0] > (otherLeftCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(leftCol[1] < (otherLeftCol[1] + Race.TILE_SIZE_Y / 4) && 
				leftCol[1] > (otherLeftCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(leftCol[0] < (otherRightCol[0] + Race.TILE_SIZE_X / 4) && 
						leftCol[0] > (otherRightCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(leftCol[1] < (otherRightCol[1] + Race.TILE_SIZE_Y / 4) && 
						leftCol[1] > (otherRightCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			// Side against side only moves the car back, with no bounce value.
			hit = true;
			horizMove -= (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
			}
		}
		// Right Check
		if((rightCol[0] < (otherUpCol[0] + Race.TILE_SIZE_X / 4) && 
				rightCol[0] > (otherUpCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(rightCol[1] < (otherUpCol[1] + Race.TILE_SIZE_Y / 4)  && 
				rightCol[1] > (otherUpCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(rightCol[0] < (otherDownCol[0] + Race.TILE_SIZE_X / 4) && 
						rightCol[0] > (otherDownCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(rightCol[1] < (otherDownCol[1] + Race.TILE_SIZE_Y / 4)  && 
						rightCol[1] > (otherDownCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			hit = true;
			horizMove += (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				horizMove = (sbyte)(otherOldSpeed / 3);
			}
		}
		if((rightCol[0] < (otherRightCol[0] + Race.TILE_SIZE_X / 4) && 
				rightCol[0] > (otherRightCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(rightCol[1] < (otherRightCol[1] + Race.TILE_SIZE_Y / 4) && 
				rightCol[1] > (otherRightCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(rightCol[0] < (otherLeftCol[0] + Race.TILE_SIZE_X / 4) && 
						rightCol[0] > (otherLeftCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(rightCol[1] < (otherLeftCol[1] + Race.TILE_SIZE_Y / 4) && 
						rightCol[1] > (otherLeftCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			hit = true;
			horizMove += (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
			}
		}
		// Down Check
		if((downCol[0] < (otherDownCol[0] + Race.TILE_SIZE_X / 4) && 
				downCol[0] > (otherDownCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(downCol[1] < (otherDownCol[1] + Race.TILE_SIZE_Y / 4) && 
				downCol[1] > (otherDownCol[1] - Race.TILE_SIZE_Y / 4) )
				||
				(downCol[0] < (otherLeftCol[0] + Race.TILE_SIZE_X / 4) && 
						downCol[0] > (otherLeftCol[0] - Race.TILE_SIZE_X / 4) ) && 
						(downCol[1] < (otherLeftCol[1] + Race.TILE_SIZE_Y / 4) && 
						downCol[1] > (otherLeftCol[1] - Race.TILE_SIZE_Y / 4) )
						||
						(downCol[0] < (otherRightCol[0] + Race.TILE_SIZE_X / 4) && 
								downCol[0] > (otherRightCol[0] - Race.TILE_SIZE_X / 4) ) && 
								(downCol[1] < (otherRightCol[1] + Race.TILE_SIZE_Y / 4) && 
								downCol[1] > (otherRightCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			hit = true;
			speed += (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				speed = (sbyte)((otherOldSpeed * 2) / 5);
			}
		}
		if((downCol[0] < (otherUpCol[0] + Race.TILE_SIZE_X / 4) && 
				downCol[0] > (otherUpCol[0] - Race.TILE_SIZE_X / 4) ) && 
				(downCol[1] < (otherUpCol[1] + Race.TILE_SIZE_Y / 4) && 
				downCol[1] > (otherUpCol[1] - Race.TILE_SIZE_Y / 4) )) {
			
			// Rear hit by the other car's nose: take its full old speed.
			hit = true;
			speed += (short) (8 * Time.deltaTime * Race.DELTA_T_MULTIPLIER);
			if(!otherCarCol[carNum]) {
				carX = lastSecurePos[0];
				carZ = lastSecurePos[1];
				speed = (sbyte)(otherOldSpeed);
			}
		}
		
		// Remembers the contact, so the next call with this carNum does not reset the car again.
		if(hit) {
			vibrate = true;
			otherCarCol[carNum] = true;
		} else {
			otherCarCol[carNum] = false;
		}
	}
	
	/// <summary>
	/// CPU driving: reads the track cell ahead, steers toward that cell's heading, and sometimes
	/// lifts off in certain cell id ranges, then calls moveCar.
	/// </summary>
	public void autoDrive() {
		bool accel = true;
		sbyte steer = 0;
		short cell;
		
		cell = LayerEvents.getCellFromPosition(colMap, 
				(int)carX + GameMath.abs(speed) * 150/Race.TILE_SIZE_X * GameMath.cos(angle) / 1000,
				(int)carZ + GameMath.abs(speed) * 150/Race.TILE_SIZE_X * GameMath.sin(angle) / 1000,
				Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		if(cell > 0)
			autoDCell = cell;
		
		steer = GetSteerFromCell(autoDCell);
		// Lifting off is random; with skillLevel 55, rolls 55..99 brake, about 45% per call.
		if(autoDCell > 87 && autoDCell < 96 && speed > weakBrakeVal
				&& skillLevel <= UnityEngine.Random.Range(0, 100)) {
			accel = false;
		}
		// These ranges use strongBrakeVal, lower than weakBrakeVal for both car types, so the car
		// lifts off from lower speeds there.
		if((autoDCell > 66 && autoDCell < 79) || 
				(autoDCell > 83 && autoDCell <= 88) || 
				(autoDCell > 101 && autoDCell <= 109)) {
			if(speed > strongBrakeVal 
					&& skillLevel <= UnityEngine.Random.Range(0, 100)) {
				accel = false;
			}
		}
		
		moveCar(accel, steer);
	}
	
	/// <summary>
	/// Sets nextAngle from the cell id and returns the steer that turns angle toward it the shorter
	/// way, or 0 while an overtake is running. Unlisted ids leave nextAngle unchanged. E.g. angle 0
	/// and nextAngle 270 differ by 270, in (180, 360], so steer 2 lowers angle through 345.
	/// </summary>
	public sbyte GetSteerFromCell(int cell) {
		sbyte steer = 0;
		
		switch (cell) {
		case 48:
		case 55:
		case 57:
		case 60:
		case 68:
		case 75:
		case 77:
		case 89: 	// Left Right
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
			nextAngle = 0;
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
			nextAngle = 90;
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
			nextAngle = 180;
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
			nextAngle = 270;
			break;
		case 51: 	// Dig
		case 63:
		case 71:
		case 92:
		case 140:
			nextAngle = 45;
			break;
		case 54:
		case 66:
		case 74:
		case 95:
		case 143:
			nextAngle = 135;
			break;
		case 53:
		case 65:
		case 73:
		case 94:
		case 142:
			nextAngle = 225;
			break;
		case 52:
		case 64:
		case 72:
		case 93:
		case 141:
			nextAngle = 315;
			break;
		}

		if(nextAngle != angle && overtk <= 0) {
			if((nextAngle - angle) > 0 && (nextAngle - angle) <= 180) {
					steer = 1;
			}
			if((nextAngle - angle) > 180 && (nextAngle - angle) <= 360) {
					steer = 2;
			}
			if((nextAngle - angle) >= -180 && (nextAngle - angle) < 0) {
					steer = 2;
			}
			if((nextAngle - angle) < -180 && (nextAngle - angle) >= -360) {
					steer = 1;
			}
		}
		
		return steer;
	}

	/// <summary>
	/// CPU overtaking decision against one other car, given its position and speed. If that car is
	/// within 40 units of a point two tiles ahead and is not faster, cells 1.5 tiles to each side
	/// are probed. Side cells of type 0 or 3..5 count as open, and 1, 2 or 6..9 as blocked.
	/// </summary>
	public void overTake(float otherX, float otherY, short otherSpeed) {
		float tmpX,tmpY;
		sbyte tmpValue;
		tmpX = carX + ((Race.TILE_SIZE_X * 2) * GameMath.cos(angle) / 1000);
		tmpY = carZ + ((Race.TILE_SIZE_Y * 2) * GameMath.sin(angle) / 1000);
		
		if(onGrid) {
			return;
		}
		
		tmpValue = LayerEvents.getCellTypeFromPosition(colMap, (int)tmpX, (int)tmpY, Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
		if(tmpX + 40 > otherX && tmpX - 40 < otherX && tmpY + 40 > otherY && tmpY - 40 < otherY
				&& overtk <= 0 && otherSpeed <= speed) {
			sbyte tmpLeft,tmpRight;
			tmpLeft = LayerEvents.getCellTypeFromPosition(colMap, (int)(carX + (Race.TILE_SIZE_X * 3 / 2) * GameMath.cos(angle - 90) / 1000), 
					(int)(carZ + (Race.TILE_SIZE_Y * 3 / 2) * GameMath.sin(angle - 90) / 1000), Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
			tmpRight = LayerEvents.getCellTypeFromPosition(colMap, (int)(carX + (Race.TILE_SIZE_X * 3 / 2) * GameMath.cos(angle + 90) / 1000), 
					(int)(carZ + (Race.TILE_SIZE_Y * 3 / 2) * GameMath.sin(angle + 90) / 1000), Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
			// With this side open, a 4-count overtake starts; if both sides are open, a coin toss
			// picks the steer.
			if(tmpLeft == 0 || (tmpLeft > 2 && tmpLeft < 6)) {
				overtk = 4; // try to get around
				if(tmpRight == 0 || (tmpRight > 2 && tmpRight < 6)) {
					// A remainder below 5 picks steer 1, so the odds are close to even.
					if(UnityEngine.Random.Range(0, 400000000) % 10 < 5) {
						overtkSteer = 1;
					} else {
						overtkSteer = 2;
					}
				}
				if((tmpRight > 0 && tmpRight < 3) || (tmpRight > 5 && tmpRight < 10)) {
					overtkSteer = 2;
				}
			}
			if(tmpRight == 0 || (tmpRight > 2 && tmpRight < 6)) {
				if((tmpLeft > 0 && tmpLeft < 3) || (tmpLeft > 5 && tmpLeft < 10)) {
					overtk = 4;
					overtkSteer = 1;
				}
			}
			// With both sides blocked, the car brakes behind the other car while faster than
			// strongBrakeVal.
			if((tmpLeft > 0 && tmpLeft < 3) || (tmpLeft > 5 && tmpLeft < 10)) {
				if((tmpRight > 0 && tmpRight < 3) || (tmpRight > 5 && tmpRight < 10)) {
					if(speed > strongBrakeVal) {
						overtkBrake = true;
					}
				}
			}
		} else {
			// The brake is released once the other car is out of the window.
			overtkBrake = false;
		}
		
		// An overtake is dropped when the heading is more than 45 degrees off nextAngle.
		if((GameMath.abs(angle - nextAngle) > 45 && GameMath.abs(angle - nextAngle) < 315) && overtk > 0) {
			overtk = 0;
		}

		// A blocked cell two tiles ahead forces braking, unless overtk is still 2 or more.
		if((tmpValue > 0 && tmpValue < 3) || (tmpValue > 5 && tmpValue < 10)) {
			if(overtk < 2 && speed > strongBrakeVal) {
				overtk = 0;
				overtkBrake = true;
			}
		}
		
		if(nextAngle >= 360) {
			nextAngle -= 360;
		}
		if(nextAngle < 0) {
			nextAngle += 360;
		}
	}

	/// <summary>
	/// Spreads cars in the garage; e.g. carId 2 gets Z = -480 + 160 = -320 and a random X in
	/// -336..-305.
	/// </summary>
	public void GetGaragePositions(int carId)
	{
		carX = UnityEngine.Random.Range(garageMinX, garageMaxX);
		carZ = garageZStart + (garageZCarInterval * carId);
	}
	
	/// <summary>
	/// Garage exit before the race: faces 270 and accelerates along -Z with no collision or
	/// steering checks.
	/// </summary>
	public void MoveCarsOutsideGarage ()
	{
        angle = 270;

		// Speed
		if(speed < maxSpeed) 
		{
			subSpeed += accelVal * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		}
		
		while(subSpeed >= 1000) 
		{
			speed++;
			subSpeed -= 1000;
		}

		if(speed > maxSpeed) 
		{
            speed = maxSpeed;
        }

		carZ -= speed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;

        transform.position = new Vector3(carX, 0, carZ);

		transform.eulerAngles = new Vector3(0, -angle, 0);
		// Only the player car's exit advances the menu transition.
		if(carZ < plCarZExitGarage && !cpuControl)
		{
			MainMenu.transitionState = TransitionAnimState.kartsOutsideGarage;
		}
		
		tireForwardAngle += (speed * 2) * Time.deltaTime * Race.DELTA_T_MULTIPLIER;	//adjust turn

		if(tireForwardAngle > 360) 
		{
			tireForwardAngle -= 360;
		}

		for(int i = 0; i < tires.Length; i++) 
		{
			tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y, transform.eulerAngles.z);
			tires[i].Rotate(Vector3.down * tireForwardAngle * tireSpeed);
		}

		sounds[0].pitch = startEnginePitch + speed / enginePitchDivisor;
	}

	/// <summary>
	/// Places the car cellDistToGrid tiles toward -X from its grid slot, facing 0.
	/// </summary>
	public void LocateNearGrid (int carId, int[][] gridPos, Vector3 gridOffset, int cellDistToGrid)
	{
        angle = 0;
		setPosition(gridPos[carId][0] + ((int) gridOffset.x) - (cellDistToGrid * Race.TILE_SIZE_X), gridPos[carId][1] + ((int) gridOffset.z));
		transform.eulerAngles = new Vector3(0, -angle, 0);
	}
	
	/// <summary>
	/// Drives the car along +X at constSpeed until it reaches its grid slot's X, then snaps to it.
	/// Outside mode 3 the car stops there; in mode 3 it keeps its speed and leaves the grid state,
	/// so moveCar lets it accelerate.
	/// </summary>
	public void MoveToGrid (int carId, int[][] gridPos, Vector3 gridOffset, int constSpeed)
	{
        angle = 0;
			
		if(carX >= gridPos[carId][0] + ((int) gridOffset.x))
		{
			if(mode != 3) {
				subSpeed = speed = 0;
			} else {
				onGrid = false;
			}
			carX = gridPos[carId][0] + gridOffset.x;
			return;
		}
		
		carX += constSpeed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;
		transform.position = new Vector3(carX, 0, carZ);
		
		transform.eulerAngles = new Vector3(0, -angle, 0);
		// The tires spin by speed here, not constSpeed, so they turn only if speed is non-zero.
		tireForwardAngle += speed * Time.deltaTime * Race.DELTA_T_MULTIPLIER;	//adjust turn
		if(tireForwardAngle > 360) {
			tireForwardAngle -= 360;
		}

		for(int i = 0; i < tires.Length; i++) {
			tires[i].transform.eulerAngles= new Vector3(90, transform.eulerAngles.y, transform.eulerAngles.z);
			tires[i].Rotate(Vector3.down * tireForwardAngle * tireSpeed);
		}

        sounds[0].pitch = startEnginePitch + speed / enginePitchDivisor;
	}
	
	public void setPosition(int x, int z) 
	{
		carX = x;
		carZ = z;
		transform.position = new Vector3(x, 0, z);
	}
	
	/// <summary>
	/// Slot positions come from the shared static colMap.
	/// </summary>
	public int[][]  getGridPositions () 
	{
		return LayerEvents.getGridPositions(colMap, Race.trackSize, Race.trackSize, Race.TILE_SIZE_X, Race.TILE_SIZE_Y);
	}
	
	public short getSpeed () 
	{
		return speed;
	}
	
	public void setSpeed(sbyte newSpd) 
	{
		speed = newSpd;
	}
	
	public short getOldSpeed (){
		return oldSpeed;
	}
	
	public sbyte getLap ()
	{
		return lap;
	}
	
	public void setLap(sbyte newLap) 
	{
		lap = newLap;
	}

	public short getAngle () 
	{
		return angle;
	}
	
	public sbyte getCheckPoint()
	{
		return checkPoint;
	}
	/// <summary>
	/// 0 gives up, 1 right, 2 down, 3 left, and anything else up. The arrays themselves are
	/// returned, so the caller sees later moveCar updates.
	/// </summary>
	public int[] getColPosition (sbyte position) {
		switch(position) {
		case 0:
			return upCol;
		case 1:
			return rightCol;
		case 2:
			return downCol;
		case 3:
			return leftCol;
		default:
			return upCol;
		}
	}
	
	/// <summary>
	/// Returns the car to a standing start state; position, skid marks and stats are left as they
	/// are.
	/// </summary>
	public void reset () 
	{
        angle = 0;
		realAngle = 0;
		horizMove = 0;
		subSteer = 0;
		speed = 0;
		subSpeed = 0;
		
		onGrid = true;
	    lap = 1;
		checkPoint = -1;
	}
	
	/// <summary>
	/// Toggles the renderers of the first child's children. Hiding also parks carX/carZ at
	/// (-TILE_SIZE_X, TILE_SIZE_Y) without moving the transform.
	/// </summary>
	public void SetVisibility(bool isVisible)
	{
		if(!isVisible)
		{
			Transform kart = transform.GetChild(0);
			
			for(int i = 0; i< kart.childCount; i++)
				kart.GetChild(i).renderer.enabled = false;
			
			carX = -Race.TILE_SIZE_X;
			carZ =  Race.TILE_SIZE_Y;
		}
		else
		{
			
			Transform kart = transform.GetChild(0);
			
			for(int i = 0; i< kart.childCount; i++)
				kart.GetChild(i).renderer.enabled = true;
		}
	}

	/// <summary>
	/// sounds[0] is paused unconditionally, the rest only if playing.
	/// </summary>
	public void PauseSounds ()
	{
		sounds[0].Pause();

		for(int i = 1; i < sounds.Length; i++) {
			if(sounds[i].isPlaying) {
				sounds[i].Pause();
			}
		}
	}

	public void ResumeSounds ()
	{
		sounds[0].Play();

		for(int i = 1; i < sounds.Length; i++) {
			// time > 0 picks out sounds that were paused partway rather than stopped.
			if(!sounds[i].isPlaying && sounds[i].time > 0) {
				sounds[i].Play();
			}
		}
	}

	public void StopSounds ()
	{
		for(int i = 0; i < sounds.Length; i++) {
			if(sounds[i].isPlaying) {
				sounds[i].Stop();
			}
		}
	}
}

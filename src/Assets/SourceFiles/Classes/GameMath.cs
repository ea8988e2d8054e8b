using System;
using UnityEngine;

public class GameMath
{
	// part of a tenth of second carried from frame to frame by the lap timer
	static private	float			tenthsCarried = 0f;

	// cosine of a whole-degree angle, times 1000
	public static int cos(int angle) {
		return (int)Math.Round(Math.Cos(angle * Math.PI / 180) * 1000);
	}

	// sine of a whole-degree angle, times 1000
	public static int sin(int angle) {
		return (int)Math.Round(Math.Sin(angle * Math.PI / 180) * 1000);
	}

	public static int abs(int value) {
		return value < 0 ? -value : value;
	}

	public static int getDistance(int x1, int y1, int x2, int y2) {
		return (int)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
	}

	// atanAngle is -90..90; the quadrant of (x,y) around (cx,cy) gives the full angle, 0..359
	public static int GetFullAngleFromQuadrant(int atanAngle, int x, int y, int cx, int cy) {
		if(x < cx) {
			atanAngle += 180;
		}
		else if(atanAngle < 0) {
			atanAngle += 360;
		}
		return atanAngle % 360;
	}

	// the nearest of the car's 15 degree steps, 0..345
	public static int GetCarAngleFromAngle(int angle) {
		angle = (angle % 360 + 360) % 360;
		return (angle + 7) / 15 * 15 % 360;
	}

	// adds this frame's time to lapTime[lap]: [0] tenths, [1] seconds, [2] minutes
	public static void lapTimerCount(sbyte[][] lapTime, sbyte lap) {
		tenthsCarried += Time.deltaTime * 10;
		while(tenthsCarried >= 1f) {
			tenthsCarried -= 1f;
			lapTime[lap][0]++;
			if(lapTime[lap][0] >= 10) {
				lapTime[lap][0] = 0;
				lapTime[lap][1]++;
			}
			if(lapTime[lap][1] >= 60) {
				lapTime[lap][1] = 0;
				lapTime[lap][2]++;
			}
		}
	}

	// true, and bestTime takes lapTime[lap], when bestTime is unset or lapTime[lap] is faster
	public static bool getBestTime(sbyte[][] lapTime, sbyte lap, sbyte[] bestTime) {
		sbyte[] time = lapTime[lap];
		bool unset = bestTime[0] == 0 && bestTime[1] == 0 && bestTime[2] == 0;
		bool faster = time[2] < bestTime[2] || (time[2] == bestTime[2] &&
				(time[1] < bestTime[1] || (time[1] == bestTime[1] && time[0] < bestTime[0])));

		if(!unset && !faster) {
			return false;
		}
		for(int i = 0; i < 3; i++) {
			bestTime[i] = time[i];
		}
		return true;
	}
}

/*
 * Centers a GUI texture on screen, then loads the Race level once timeToLoad milliseconds have
 * passed.
 */
using UnityEngine;

public class HS_Loading : MonoBehaviour {

	public int timeToLoad;
	
	private int time;

	void Start () {
		guiTexture.pixelInset = new Rect(Screen.width/2 - guiTexture.pixelInset.width/2,
										  Screen.height/2 - guiTexture.pixelInset.height/2,
									 	  guiTexture.pixelInset.width, guiTexture.pixelInset.height);
	}
	
	// Update is called once per frame
	void Update () {
		if(time >= timeToLoad)
			Application.LoadLevel("Race");
		
		// Each frame's time is truncated to whole milliseconds.
		time += (int)(Time.deltaTime*1000);
	}
}

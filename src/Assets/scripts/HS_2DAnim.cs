/*
 * Cycles the renderer's main texture through animFrames, holding each frame for frameTime seconds.
 */
using UnityEngine;

public class HS_2DAnim : MonoBehaviour {

	public float frameTime;
	public Texture[] animFrames;
	
	private float animTime;
	
	// Update is called once per frame
	void Update () {
		animTime += Time.deltaTime;
		// Restarts from the first frame after a full cycle.
		if(animTime > frameTime * animFrames.Length)
		{
			animTime = 0f;
		}
		renderer.material.mainTexture = animFrames[(int)(animTime/frameTime)];
	}
}

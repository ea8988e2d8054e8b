/*
 * Makes a material's _TintColor alpha blink: it fades in during the first turnOnTime seconds,
 * fades out during the next turnOffTime seconds, and then the cycle repeats. DisableFader restores
 * full opacity and stops it.
 */
using UnityEngine;

public class HS_FontFader : MonoBehaviour {

	public float fadeSpeed;
	public float turnOnTime;
	public float turnOffTime;

	private float elapsedTime;
	private enum FontState{turnedOn, turnedOff};
	private FontState fState;
	
	private Color origColor;
	
	private float currentAlpha = 1f;
	
	void Start(){
		// Only the alpha changes later, and the RGB stays from this starting tint.
		origColor = renderer.material.GetColor("_TintColor");
	}
	
	// Update is called once per frame
	void Update () {
		elapsedTime += Time.deltaTime;
		if(elapsedTime < turnOnTime)
		{
			fState = FontState.turnedOn;
		}
		if(elapsedTime > turnOnTime && elapsedTime < (turnOnTime+turnOffTime))
		{
			fState = FontState.turnedOff;
		}
		
		if(elapsedTime > (turnOnTime+turnOffTime))
		{
			elapsedTime = 0;
			fState = FontState.turnedOn;
		}		
		
		// Alpha moves by fadeSpeed per second, so with fadeSpeed 2 a full fade takes half a
		// second.
		if(fState == FontState.turnedOn && currentAlpha < 1.0)
		{
			currentAlpha += fadeSpeed * Time.deltaTime;
		}
		
		if(fState == FontState.turnedOff && currentAlpha > 0)
		{
			currentAlpha -= fadeSpeed * Time.deltaTime;
		}
		// The last step can overshoot, so alpha is clamped to 0..1.
		if(currentAlpha < 0)
			currentAlpha = 0;
		if(currentAlpha > 1.0f)
			currentAlpha = 1.0f;
		
		renderer.material.SetColor("_TintColor", new Color(origColor.r, origColor.g, origColor.b, currentAlpha));
	}
	
	public void DisableFader(){
		renderer.material.SetColor("_TintColor", new Color(origColor.r, origColor.g, origColor.b, 1.0f));
		this.enabled = false;
		
	}
}

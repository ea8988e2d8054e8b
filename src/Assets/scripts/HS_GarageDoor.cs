using UnityEngine;

public class HS_GarageDoor : MonoBehaviour {
	
	public int openSpeed;
	public int maxVertPosition;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		//State machine called to ensure only one animation per run!
		if(MainMenu.transitionState != TransitionAnimState.doorOpening)
			return;
		
		//state is referenced from another script
		if(MainMenu.transitionState == TransitionAnimState.doorOpening)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y + (openSpeed*Time.deltaTime), transform.position.z);
			if(GetComponent<AudioSource>().isPlaying == false)
			{
				GetComponent<AudioSource>().Play();
			}
		}
		
		if(transform.position.y >= maxVertPosition && MainMenu.transitionState == TransitionAnimState.doorOpening)
		{
			transform.position = new Vector3(transform.position.x, maxVertPosition, transform.position.z);
			MainMenu.transitionState = TransitionAnimState.doorOpened;
			if(GetComponent<AudioSource>().isPlaying == true)
			{
				GetComponent<AudioSource>().Stop();
			}
		}
	}
}

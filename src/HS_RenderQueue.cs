using UnityEngine;

public class HS_RenderQueue : MonoBehaviour {

    public int renQueue;

	// Use this for initialization
	void Start () {
        renderer.material.renderQueue = renQueue;
	}
}

/*
 * Swaps a button image between idle and pressed: the renderer's material for 3D buttons, the
 * GUITexture otherwise. The idle image is captured in Start.
 */
using UnityEngine;

public class HS_PressedButton : MonoBehaviour {

    public Texture pressedTex;

    Texture idleTex;

    bool is3DButton = false;

	// Use this for initialization
	void Start () {
        if (renderer != null)
        {
            is3DButton = true;
        }

        if (is3DButton)
        {
            idleTex = renderer.material.mainTexture;
        }
        else
        {
            idleTex = gameObject.GetComponent<GUITexture>().texture;
        }
	}

    public void ButtonPressed()
    {
        if (is3DButton)
        {
            renderer.material.mainTexture = pressedTex;
        }
        else
        {
            gameObject.GetComponent<GUITexture>().texture = pressedTex;
        }        
    }

    public void ButtonReleased()
    {
        if (is3DButton)
        {
            renderer.material.mainTexture = idleTex;
        }
        else
        {
            gameObject.GetComponent<GUITexture>().texture = idleTex;
        }  
    }

    /// <summary>
    /// Replaces the remembered idle image and shows it at once, so later releases restore the new
    /// one.
    /// </summary>
    public void ChangeIdleTex(Texture newIdleTex)
    {
        idleTex = newIdleTex;
        ButtonReleased();
    }
}

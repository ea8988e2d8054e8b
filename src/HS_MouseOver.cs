/*
 * Turns left clicks on a hovered menu element into shared static flags for other scripts to read.
 * It also drives the pressed and released look of the HS_PressedButton on this object or its
 * children. Every instance writes the same statics, so they reflect whichever element last got
 * OnMouseOver or OnMouseExit.
 */
using UnityEngine;

public class HS_MouseOver : MonoBehaviour {

    public static bool pressingLeft = false;
    public static bool pressingRight = false;
    public static bool pressingUp = false;
    public static bool pressingDown = false;
    public static bool mouseOver = false;
    public static string menuElement;

    public bool isLeftArrow = false;
    public bool isRightArrow = false;
    public bool isUpArrow = false;
    public bool isDownArrow = false;
    public int renderQueueVal = 0;
	// Use this for initialization
	void Start () {

        if (renderer != null)
        {

            renderer.sharedMaterial.renderQueue = renderQueueVal;
        }
	}

    void OnMouseOver()
    {
        // All instances share these, so they are cleared on every hover frame before this element
        // sets its own.
        pressingDown = false;
        pressingUp = false;
        pressingRight = false;
        pressingLeft = false;

        // Up and down arrows fire on every frame the left button is held, so holding repeats;
        // other elements fire only on the frame the button goes down.
        if (((Input.GetMouseButtonDown(0) && !isUpArrow && !isDownArrow) || (Input.GetMouseButton(0) && (isUpArrow || isDownArrow))))
        {

            // && binds tighter than ||, so this passes for non-empty TextMesh text, non-empty
            // GUIText text, or an enabled MeshRenderer with no TextMesh.
            if (GetComponent<TextMesh>() != null && GetComponent<TextMesh>().text != string.Empty || (GetComponent<GUIText>() != null && GetComponent<GUIText>().text != string.Empty || (GetComponent<MeshRenderer>() != null && GetComponent<TextMesh>() == null && GetComponent<MeshRenderer>().enabled)))
            {

                mouseOver = true;
                menuElement = name;

                if (isLeftArrow)
                {
                    pressingLeft = true;
                }

                if (isRightArrow)
                {
                    pressingRight = true;
                }

                if (isUpArrow)
                {
                    pressingUp = true;
                }

                if (isDownArrow)
                {
                    pressingDown = true;
                }

                transform.GetComponentInChildren<HS_PressedButton>().ButtonPressed();

            }



        }
        else
        {

            // Also reached on hover frames without a qualifying click, so a one-shot button looks
            // pressed for only its click frame.
            mouseOver = false;

            transform.GetComponentInChildren<HS_PressedButton>().ButtonReleased();
        }



    }

    void OnMouseExit()
    {
        mouseOver = false;

        transform.GetComponentInChildren<HS_PressedButton>().ButtonReleased();
    }
}

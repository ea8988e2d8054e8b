/*
 * Makes a water surface bob between two heights and scroll its texture every frame. Start puts the
 * object at lowerLimit, and Update reverses the goingDown flag at each end and eases the object
 * toward the other limit. The static settings are shared by every HS_Water instance.
 */
using UnityEngine;

public class HS_Water : MonoBehaviour {


    public static float hTilingSpeed = 0.07f;
    public static float vTilingSpeed = 0.04f;
    public static float waveSpeed = 0.5f;
    public static int upperLimit = -25;
    public static int lowerLimit = -32;
    /// <summary>
    /// Lerp only approaches its target and never reaches it, so each limit is tested with this
    /// slack; rising toward -25, the direction flips once y passes -25.5.
    /// </summary>
    public static float errorMargin = 0.5f;

    Vector3 nextPos;
    bool goingDown = true;

    // Use this for initialization
    void Start()
    {
        transform.position = new Vector3(transform.position.x, lowerLimit, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {

        if (transform.position.y > upperLimit - errorMargin && !goingDown)
        {
            goingDown = true;
            nextPos = new Vector3(transform.position.x, lowerLimit, transform.position.z);
        }

        if (transform.position.y < lowerLimit + errorMargin && goingDown)
        {
            goingDown = false;
            nextPos = new Vector3(transform.position.x, upperLimit, transform.position.z);
        }

        transform.position = Vector3.Lerp(transform.position, nextPos, Time.deltaTime * waveSpeed);

        renderer.material.mainTextureOffset = new Vector2(renderer.material.mainTextureOffset.x - hTilingSpeed * Time.deltaTime, renderer.material.mainTextureOffset.y + vTilingSpeed * Time.deltaTime);
    }
}

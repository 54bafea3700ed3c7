/*
 * Keeps a background tile near the main camera by stepping it a whole tile when the camera moves
 * more than 64 units away on either axis, and tints it every frame with the game's background
 * color.
 */
using UnityEngine;

public class BackgroundScrollerManagerThing : MonoBehaviour
{
    private SpriteRenderer mySpriteRenderer;
    private GameManager theGame;

    // Use this for initialization
    void Start()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 vDistToCamera = Camera.main.transform.position - transform.position;
        Vector3 vPosition = transform.position;
        float fDistToCameraX = vDistToCamera.x;
        float fDistToCameraY = vDistToCamera.y;

        // The distance is camera minus tile, so a camera 70 units to the right moves the tile 128
        // right; only one step is taken per frame, so a larger gap closes over several frames.
        if (fDistToCameraX < -64)
        {
            vPosition.x -= 128;
        }
        else if (fDistToCameraX > 64)
        {
            vPosition.x += 128;
        }

        if (fDistToCameraY < -64)
        {
            vPosition.y -= 96;
        }
        else if (fDistToCameraY > 64)
        {
            vPosition.y += 96;
        }

        transform.position = vPosition;

        mySpriteRenderer.color = theGame.GetBackgroundColor();
    }//  End of update
}// End of BackgroundScrollerManagerThing class

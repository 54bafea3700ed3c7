/*
 * Builds a short trail of five breakable hexes here, each linked back to this object, and asks the
 * game to spawn enemies near the trail. Each frame it points an arrow and a label at the site.
 * When the site lies outside a circle around the camera it clings toward the screen edge with the
 * distance; otherwise it bobs over the hexes with a hint for the player's current form. Once every
 * hex has reported breaking, it removes itself from the game and is destroyed.
 */
using UnityEngine;
using TMPro;

public class TreasureLocationComponent : MonoBehaviour
{
    SpriteRenderer myPointingArrow;

    public GameObject Prefab_BreakableHex;

    public TextMeshPro tmpDistance;


    Vector3 vBestArrowLocation;

    GameManager theGame;

    int iNumHexesUnbroken;

    void Awake()
    {
        myPointingArrow = GetComponentInChildren<SpriteRenderer>();
        // Overwrites any inspector-assigned label with the first TextMeshPro found in children.
        tmpDistance = GetComponentInChildren<TextMeshPro>();

        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Use this for initialization
    void Start()
    {
        PlaceTreasureHexes();

        Debug.Log(tmpDistance.ToString());
        // Puts the label on the UI sorting layer so it draws over world sprites.
        tmpDistance.GetComponent<MeshRenderer>().sortingLayerName = "UI";
    }

    void PlaceTreasureHexes()
    {
        Vector3 vCurrentPos = transform.position;

        int iNumTreasureHexesPerSegment = 5;

        int i = 0;

        vBestArrowLocation = vCurrentPos;
        // The arrow starts one unit above the first hex and follows half of each step the trail
        // takes.
        vBestArrowLocation.y += 1f;

        for (; i < iNumTreasureHexesPerSegment; i++)
        {
            GameObject breakableHex = Instantiate(Prefab_BreakableHex);
            breakableHex.transform.position = vCurrentPos;
            // 30% chance the next hex steps down-left (x -0.75, y -1.25); otherwise it steps 1.5
            // to the right. With five right steps, the hexes sit at x offsets 0, 1.5, 3, 4.5 and
            // 6, and the arrow ends 3.75 right of the start.
            if (UnityEngine.Random.value < 0.3f)
            {
                vCurrentPos.x -= 0.75f;
                vCurrentPos.y -= 1.25f;

                vBestArrowLocation.x -= 0.75f * 0.5f;
            }
            else
            {
                vCurrentPos.x += 1.5f;
                vBestArrowLocation.x += 1.5f * 0.5f;
            }

            BreakableTreasureHex hexComponent = breakableHex.GetComponent<BreakableTreasureHex>();
            hexComponent.myTLC = this;
        }

        // The unbroken count equals the number of hexes spawned; ReportBrokenHex counts it down.
        iNumHexesUnbroken = i;

        theGame.SpawnBaddiesNearTreasure(vBestArrowLocation);
    }

    // Update is called once per frame
    void Update()
    {

        Vector3 vFromCamera = transform.position - Camera.main.transform.position;
        vFromCamera.z = 0;

        // The off-screen test uses a circle whose radius is the orthographic size (half the view
        // height), so on a wide screen a site near the left or right edge still counts as
        // off-screen.
        float fCameraOrthoDist = Camera.main.orthographicSize;
        
        // if can't see it 
        if(vFromCamera.sqrMagnitude > fCameraOrthoDist * fCameraOrthoDist)
        {
            Vector3 vCamera = Camera.main.transform.position;
            // The arrow sits at 80% of that radius and the label at 68%, which keeps the label
            // just inside the arrow.
            Vector3 vNewPos = vCamera + vFromCamera.normalized * fCameraOrthoDist * 0.8f;
            Vector3 vNewTxtPos = vCamera + vFromCamera.normalized * fCameraOrthoDist * 0.68f;

            vNewPos.z = -5f;
            vNewTxtPos.z = -5f;
            myPointingArrow.transform.position = vNewPos;

            // Vector2.Angle is unsigned (0 to 180), so angles are mirrored when x > 0 to give a
            // counterclockwise turn from up. A site straight to the right gives 90, flipped to
            // 270, which points right.
            float fAngle = Vector2.Angle(Vector2.up, vFromCamera);
            if (vFromCamera.x > 0f)
                fAngle = 360f - fAngle;
            
            myPointingArrow.transform.rotation = Quaternion.Euler(0f, 0f, fAngle);

            tmpDistance.transform.position = vNewTxtPos;
            tmpDistance.color = Color.white;
            // Distance from the camera to the site in world units, with two decimals.
            tmpDistance.text = vFromCamera.magnitude.ToString("0.00");
        }
        else
        {
            Vector3 vNewPosition = vBestArrowLocation;
            vNewPosition.z = -5f;
            // Bobs 0.7 units up and down about once per second (6.28 is roughly two pi).
            vNewPosition.y += Mathf.Sin(Time.time * 6.28f) * 0.7f;

            myPointingArrow.transform.position = vNewPosition;
            // A 180-degree turn from the "0 means up" convention above points the arrow down at
            // the hexes.
            myPointingArrow.transform.rotation = Quaternion.Euler(0f, 0f, 180f);

            tmpDistance.transform.position = vNewPosition + new Vector3(0f,1f,0f);
            tmpDistance.color = new Color(0.75f, 0.2f, 0.2f);
            if(theGame.thePlayer.currentForm == EShipForm.triangle)
            {
                tmpDistance.text = "SHOOT";
            }
            else
            {
                tmpDistance.text = "TANK";
            }
        }
    }

    public void ReportBrokenHex()
    {
        // Hexes call this once each as they break; at zero the site is dropped from the game's
        // list and the object is destroyed.
        iNumHexesUnbroken--;
        if(iNumHexesUnbroken <= 0)
        {
            theGame.RemoveTreasureLocation(this);
            Destroy(gameObject);
        }
    }

}

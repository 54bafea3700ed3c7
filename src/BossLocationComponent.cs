using UnityEngine;
using TMPro;

public class BossLocationComponent : MonoBehaviour
{
    /* Causes an arrow on the edge of the screen to track the boss position, if it's outside the current nav box
        Also shows the distance from the current nav box (our nav boxes are the size of the screen) to the boss
        
        Usually, this component requires some references to be available on need
    */

    public SpriteRenderer myPointingArrow;
    public TextMeshPro tmpDistance;
    
    private Vector3 vBestArrowLocation;

    private GameManager theGame;

    private void Awake()
    {
        // Replaces any inspector reference with the first TextMeshPro among the children.
        tmpDistance = GetComponentInChildren<TextMeshPro>();
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }
    // Use this for initialization
    void Start()
    {
        // The distance text is drawn on the UI sorting layer so it shows above the scene.
        tmpDistance.GetComponent<MeshRenderer>().sortingLayerName = "UI";
    }

    // Update is called once per frame
    void Update()
    {
        // Measured from boss to camera in the plane only, so camera depth does not count toward
        // the distance.
        Vector3 vVectorToBoss = transform.position - Camera.main.transform.position;
        vVectorToBoss.z = 0;
        float fCamSize = Camera.main.orthographicSize;

        // Treats the boss as off screen past a circle of radius orthographicSize, which is half
        // the view height; corners of a wide view still count as off screen.
        if (vVectorToBoss.sqrMagnitude > fCamSize * fCamSize)
        {
            // Arrow position
            Vector3 vArrowPosition = Camera.main.transform.position + (vVectorToBoss.normalized * fCamSize * .8f);
            // Text sits at 0.68 of that radius, just inside the arrow at 0.8, on the same line
            // toward the boss.
            Vector3 vTextPosition = Camera.main.transform.position + (vVectorToBoss.normalized * fCamSize * .68f);
            vArrowPosition.z = -5;
            vTextPosition.z = -5;

            myPointingArrow.transform.position = vArrowPosition;


            // Arrow rotation
            float angle = Vector2.Angle(Vector2.up, vVectorToBoss);
            // For projecting behind the rotation
            if (vVectorToBoss.x > 0)
                angle = 360 - angle;
            myPointingArrow.transform.rotation = Quaternion.Euler(0, 0, angle);

            tmpDistance.transform.rotation = Quaternion.Euler( 0, 0, 0);
            tmpDistance.transform.position = vTextPosition;
            tmpDistance.color = Color.white;
            // Shows distance from the camera centre with two decimals, such as 23.57.
            tmpDistance.text = vVectorToBoss.magnitude.ToString("0.00");
        }
        else
        {
            // Boss is on screen
            Vector3 vTextPosition = transform.position;
            vTextPosition.z = -5;
            // Bobs 8 units above the boss by up to 0.7 units, once per second since 6.28 is about
            // two pi.
            vTextPosition.y += 8 + (Mathf.Sin(Time.time * 6.28f) * .7f);
            myPointingArrow.transform.position = vTextPosition;
            // Rotated 180 so the arrow points down at the boss.
            myPointingArrow.transform.rotation = Quaternion.Euler(0, 0, 180);

            tmpDistance.transform.rotation = Quaternion.Euler(0, 0, 0);
            tmpDistance.transform.position = vTextPosition + new Vector3(0, 1, 0);

            tmpDistance.color = new Color(.75f, .2f, .2f);
            tmpDistance.text = "BOSS";
        }
    }
}

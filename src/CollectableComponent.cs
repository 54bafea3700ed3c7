using UnityEngine;

/// <summary>
/// Rides on a projectile to fly itself to the player, granting shapes, time and score on contact.
/// </summary>
public class CollectableComponent : MonoBehaviour
{
    /*
        Attach to a TM_Projectile object
        Requires certain fields to be initialized and attached to a particular TM_Projectile report function
            1) Adds the given number of shapes on collection.
     */

    // Setup
    private TM_Projectile myProjectile;
    public int iSquaresToGrant;
    public int iCirclesToGrant;
    public int iTrianglesToGrant;
    public float fTimeToAdd;
    public int iScoreToAdd;

    // Runtime
    private Vector3 vFakeWorldPosition;
    private Vector3 vFakeInertia;
    private float fTimeAlive;
    private float fArriveTime;

    // Cached refs
    private GameManager theGame;

    public AudioClip clip_onCollected;
    private AudioSource mySource;


    private void Awake()
    {
        myProjectile = GetComponent<TM_Projectile>();
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
        mySource = GetComponent<AudioSource>();
    }
    // Use this for initialization
    void Start()
    {
        myProjectile.AddOnHitOtherObjectFunction(OnCollectibleCollected);
    }

    public void OnCollectibleCollected(GameObject hitObject)
    {
        // Sound plays for any hit object, but rewards go only to a player.
        PlayerController thePlayer = hitObject.GetComponent<PlayerController>();
        if (thePlayer != null)
        {
            thePlayer.AddShape(EShipForm.square, iSquaresToGrant);
            thePlayer.AddShape(EShipForm.circle, iCirclesToGrant);
            thePlayer.AddShape(EShipForm.triangle, iTrianglesToGrant);
            if(fTimeToAdd != 0)
            {
                theGame.AddTime(fTimeToAdd);
            }

            if( iScoreToAdd != 0)
            {
                theGame.AddScore(iScoreToAdd);
            }
        }

        // Spawn an AudioSource
        GameObject goAudio = new GameObject();

        // The sound plays from a new object that outlives this one and is removed after 2 seconds,
        // so clips longer than that are cut off.
        mySource = goAudio.AddComponent<AudioSource>();
        Destroy(goAudio, 2);

        // Play noise
        TM_AudioManager.PlayClip(clip_onCollected, mySource);
    }

    public void LaunchCollectable(Vector3 vDirection, float fKickoffSpeed, float fTimeToGetToPlayer)
    {
        // Take control of this TM_Projectile's movement
        vFakeWorldPosition = transform.position;

        // A zero direction would give no kickoff, so a random one is used instead.
        if (vDirection == Vector3.zero)
        {
            vDirection = UnityEngine.Random.insideUnitCircle.normalized;
        }
        // fArriveTime must be above zero; zero makes the fraction infinite or NaN in Update.
        vFakeInertia = vDirection * fKickoffSpeed;
        fArriveTime = fTimeToGetToPlayer;
    }

    // Use lerp to arrive at the player. Don't let normal movement decide.
    // Update is called once per frame
    void Update()
    {
        fTimeAlive += Time.deltaTime;
        // Lerps from the drifting launch point to the player; the fraction reaches 1 at
        // fArriveTime, so drift fades and it lands on the player, and past that the lerp clamps
        // onto the player.
        transform.position =
            Vector3.Lerp(vFakeWorldPosition, theGame.thePlayer.transform.position, fTimeAlive / fArriveTime);
        vFakeWorldPosition += vFakeInertia * Time.deltaTime;
    }
}

using UnityEngine;

public class DebrisComponent : MonoBehaviour
{
    public Vector2 MinMax_Speed;// Speed of the debris tile as it drifts away
    public Vector2 MinMax_Rotation; // How fast will it rotate as it drifts away?
    // Runtime work vars
    private float fSpeed;
    private float fRotSpeed;

    // How long will it take before this debris tile self-destructs?
    public float MaxLifetime;
    private float fLifeTime = 0;

    private Vector3 vMoveDirection;

    private SpriteRenderer mySpriteRenderer;

    /*
     * This is a prefab for a component that can be attached to any gameobject that has a sprite renderer
     * 
     * */

    private void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        fLifeTime += Time.deltaTime;
        // Fadeout stuff

        float fRemainingTime = MaxLifetime - fLifeTime;
        // In the last half second alpha fades linearly, so 0.25 left gives 0.5; this also resets
        // the tint to white.
        if (fRemainingTime < .5f)
        {
            Color c = new Color(1, 1, 1, fRemainingTime / .5f);
            mySpriteRenderer.color = c;
        }

        transform.position += vMoveDirection * fSpeed * Time.deltaTime;

        Vector3 vRotation = transform.rotation.eulerAngles;
        vRotation.z += fRotSpeed * Time.deltaTime;
        transform.rotation = Quaternion.Euler(vRotation);
        if (fLifeTime >= MaxLifetime)
        {
            Destroy(gameObject);
        }
    }// End of Update()

    /// <summary>
    /// Until Launch is called direction and speeds stay zero, so the piece just fades and dies in
    /// place.
    /// </summary>
    public void Launch()
    {
        // Flattened onto the plane; normalizing restores unit length after z is dropped.
        vMoveDirection = Random.onUnitSphere;
        vMoveDirection.z = 0;
        vMoveDirection.Normalize();

        fSpeed = Random.Range(MinMax_Speed.x, MinMax_Speed.y);

        fRotSpeed = Random.Range(MinMax_Rotation.x, MinMax_Rotation.y);
    }// End of Launch()

}// End of DebrisComponent class

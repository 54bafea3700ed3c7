using UnityEngine;

// Attach to an enemy_projectile. When it dies, it will pump out some more
// These ones will then do what they are supposed to when they come into contact

public class MoreProjectilesOnDeathComponent : MonoBehaviour {

    TM_Projectile myProjectile;
    public GameObject Prefab_SmallerProjectilesToFire; // This "projecile" will be fired in random directions
    public Vector2 MinMax_NumProjectilesToFire;

    ClearEnemyProjectilesRing groundExplosion;
    
    // Use this for initialization
    void Awake()
    {
        myProjectile = GetComponent<TM_Projectile>();
        groundExplosion = GetComponentInChildren<ClearEnemyProjectilesRing>();
    }

    void Start()
    {
        // Registered in Start so myProjectile, found in Awake, already exists.
        myProjectile.AddOnDestroyFunction(OnProjectileDestroyed);
    }

    // Update is called once per frame
    void Update() {

    }

    public void OnProjectileDestroyed()
    {
        // Float Range with max+1 then truncation gives roughly uniform whole counts from min to
        // max. A result of 0 would make the increment infinite, but then no bullets are fired.
        int numBullets = (int)UnityEngine.Random.Range(MinMax_NumProjectilesToFire.x, MinMax_NumProjectilesToFire.y + 1);
        // Bullets are spaced evenly around a random start angle. For example, 4 bullets go out 90
        // degrees apart.
        float increment = 360.0f / numBullets;
        float startDir = UnityEngine.Random.Range(0f, 360f);

        for (int i = 0; i < numBullets; i++)
        {
            GameObject goBullet = GameObject.Instantiate(Prefab_SmallerProjectilesToFire);
            TM_Projectile scripBullet = goBullet.GetComponent<TM_Projectile>();

            // Set it up
            scripBullet.transform.position = transform.position;
            scripBullet.transform.rotation = Quaternion.Euler(0, 0, startDir + increment * i);
            scripBullet.vDirection = scripBullet.transform.up;
            scripBullet.fSpeed = Random.Range(scripBullet.MinMax_ProjectileSpeed.x, scripBullet.MinMax_ProjectileSpeed.y);
            // Children inherit the parent's fake altitude, so they hit the same layer.
            scripBullet.iFakeAltitude = myProjectile.iFakeAltitude;

            goBullet.SetActive(true);
        }
        // ground explosion
        if(groundExplosion != null)
        {
            // Detached first so the ring outlives this projectile's destruction. It is removed 3
            // seconds later.
            groundExplosion.transform.parent = null;
            groundExplosion.ExpandRing();
            GameObject.Destroy(groundExplosion.gameObject, 3);
        }
    }

}

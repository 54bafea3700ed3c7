/*
 * Destructible treasure. It registers a hit handler with its TM_CombatComponent and loses health
 * from projectile damage. At zero health it spawns debris, asks GameManager for collectables,
 * reports to its TreasureLocationComponent and destroys itself.
 */
using UnityEngine;

public class BreakableTreasureHex : MonoBehaviour
{
    public float MaxHealth;
    private float fRemainingHealth;

    public GameObject Debris_OnExplode;
    public Vector2 MinMax_NumShrapnels;

    private TM_CombatComponent myCC;
    private bool bDead;

    public TreasureLocationComponent myTLC;

    private void Awake()
    {
        myCC = GetComponent<TM_CombatComponent>();
    }
    // Use this for initialization
    void Start()
    {
        // Registered in Start, after Awake has cached the combat component.
        myCC.AddOnHitFunction(OnHitByProjectile);
        fRemainingHealth = MaxHealth;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool OnHitByProjectile(TM_Projectile p)
    {
        // Only projectiles at altitude zero damage it; returning false reports the hit as not
        // taken.
        if(p.iFakeAltitude != 0)
        {
            return false;
        }

        fRemainingHealth -= p.fDamage;
        if (fRemainingHealth <= 0)
        {
            OnKilled();
        }
        return true;
    }// End of BreakableTreasureHex::OnHitByProjectile()

    public void OnKilled()
    {
        // bDead stops a second kill from running again before the deferred Destroy takes effect.
        if (bDead)
        {
            return;
        }
        bDead = true;
        // Spawn debris
        if (Debris_OnExplode != null)
        {
            // Integer Random.Range excludes its maximum, so +1 makes y inclusive; for example,
            // (3,5) gives 3, 4 or 5 pieces.
            int iNumShrapnel = Random.Range((int)MinMax_NumShrapnels.x, (int)MinMax_NumShrapnels.y + 1);
            for (int i = 0; i < iNumShrapnel; i++)
            {
                GameObject obj = Instantiate(Debris_OnExplode);
                obj.transform.position = transform.position;
                DebrisComponent dc = obj.GetComponent<DebrisComponent>();
                dc.Launch();
            }
        }

        GameManager theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
        theGame.SpawnCollectablesFromTreasureHex(transform.position);

        // myTLC is a public reference and must be assigned before the hex breaks.
        myTLC.ReportBrokenHex();

        Destroy(gameObject);
    }// End of BreakableTreasureHex:: OnKilled()

}// End of class BreakableTreasureHex

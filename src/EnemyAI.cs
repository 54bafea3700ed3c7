/*
 * Runs one enemy each frame. It finds the player, passes it to an optional AIMove_Base, and runs a
 * shot timer for an optional TM_Weapon. When the timer expires within 50 units, it fires a turret
 * burst if the player's form matches primaryAttackForm; otherwise it invokes every registered
 * alt-fire function. Hits arrive through the TM_CombatComponent handler, are filtered by
 * projectile altitude against this enemy's form, lower health and push the movement's inertia.
 * Death spawns debris, adds score, plays a sound and spawns loot.
 */
using System.Collections.Generic;
using UnityEngine;

[ RequireComponent(typeof(TM_CombatComponent)) ]
public class EnemyAI : MonoBehaviour
{
    // Passed in references
    private GameManager theGame;
    /// <summary>
    /// RequireComponent guarantees this exists, so the GetComponent call in Awake finds it.
    /// </summary>
    private TM_CombatComponent myCC;
    // Properties
    private AIMove_Base myAIMovement;
    /// <summary>
    /// Sets both the player form that triggers a primary burst and which projectile altitude misses
    /// this enemy.
    /// </summary>
    public EShipForm primaryAttackForm;

    public float MaxHealth;
    private float fCurrentHealth;
    public PlayerController attackTarget;

    public Vector2 MinMax_NumShrapnels;
    public GameObject prefab_debrisOnDeath;

    public int iScoreValue;
    public AudioClip clip_OnDeath;
    /// <summary>
    /// Compared against Random.value in 0 to 1; 0 gives loot almost never, 1 always.
    /// </summary>
    public float ChanceOfLoot;

    [Header("Shooting")]
    [Space(18)]
    public Vector2 MinMax_DelayBeforeShoot;
    private float fTimeTillNextShot;

    private bool bDead;

    /// <summary>
    /// Each function receives this enemy's GameObject, and its return value is ignored.
    /// </summary>
    private List<System.Func<GameObject, bool>> listOfAltFireFunctions;

    private void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
        myCC = GetComponent<TM_CombatComponent>();
        // May be null; every use below checks it.
        myAIMovement = GetComponent<AIMove_Base>();
        fCurrentHealth = MaxHealth;
        // The first shot delay is rolled here; later delays are rolled after each shot.
        fTimeTillNextShot = Random.Range(MinMax_DelayBeforeShoot.x, MinMax_DelayBeforeShoot.y);
        listOfAltFireFunctions = new List<System.Func<GameObject, bool>>();
    }

    // Use this for initialization
    void Start()
    {
        myCC.AddOnHitFunction(OnHitByProjectile);
    }

    public void AddAltFireFunction(System.Func<GameObject, bool> func)
    {
        listOfAltFireFunctions.Add(func);
    }

    // Update is called once per frame
    void Update()
    {
        // Cached after the first lookup by the object name "Player".
        attackTarget = attackTarget == null ? GameObject.Find("Player").GetComponent<PlayerController>() : attackTarget;

        // Movement
        if (myAIMovement != null)
        {
            myAIMovement.UpdateMovement(attackTarget);
        }


        // Weapons
        UpdateWeapons(attackTarget);
    }// End of update


    protected virtual void UpdateWeapons(PlayerController attackTarget)
    {
        // Looked up every frame; without a weapon, no timer runs and the enemy never shoots.
        TM_Weapon myTurret = GetComponent<TM_Weapon>();
        if (myTurret == null)
        {
            return; // Nothing to update
        }

        // The timer counts down even while the player is out of range, so an enemy entering range
        // with an expired timer fires at once.
        if (fTimeTillNextShot > 0)
        {
            fTimeTillNextShot -= Time.deltaTime;
        }

        Vector2 vTargetDirection2 = (Vector2)(attackTarget.transform.position - transform.position);
        
        // Distance is measured in XY only; beyond 50 units the shot is held.
        if (vTargetDirection2.sqrMagnitude > (50 * 50))
        {
            return;// This enemy is too far away to shoot
        }

        // Shooting
        if (fTimeTillNextShot <= 0f)
        {
            if (primaryAttackForm == attackTarget.currentForm)
            { 
                // Face target
                if (myAIMovement != null && !myAIMovement.AllowTurningToFire())
                {
                    // When the movement refuses turning, the rotation is kept and the burst
                    // direction is forced instead.
                    myTurret.vForceBurstToThisVector = (attackTarget.transform.position - transform.position).normalized;
                }
                else
                {
                    myTurret.transform.up = (attackTarget.transform.position - transform.position).normalized;
                    // Setting zero clears a forced vector left over from an earlier shot.
                    myTurret.vForceBurstToThisVector = Vector3.zero;
                }
                myTurret.StartBurst();
            }
            else
            {
                for (int i = 0; i < listOfAltFireFunctions.Count; i++)
                {
                    // Do it
                    listOfAltFireFunctions[i].Invoke(gameObject);
                }
            }
            // The delay is reset after either branch, so alt-fire shares the same timer.
            fTimeTillNextShot = Random.Range(MinMax_DelayBeforeShoot.x, MinMax_DelayBeforeShoot.y);
        }
    }// End of EnemyAI::UpdateWeapons()

    public bool OnHitByProjectile(TM_Projectile p)
    {
        // Altitude 0 misses triangle enemies and 1 misses square ones; negative or other altitudes
        // always hit, and returning false means the hit is ignored.
        if (p.iFakeAltitude >= 0)
        {
            if (p.iFakeAltitude == 0 && primaryAttackForm == EShipForm.triangle)
            {
                return false;// Shape is flying high above these
            }
            else if (p.iFakeAltitude == 1 && primaryAttackForm == EShipForm.square)
            {
                return false; // Square form is flying low below these shots
            }
        }// else negative, hits on both form layers
        // Knockback points from the projectile to the enemy, flattened and scaled by fDamageForce.
        Vector3 vHit = transform.position - p.transform.position;
        vHit.z = 0;
        vHit.Normalize();
        if (myAIMovement != null)
        {
            myAIMovement.AddImpulse(vHit * p.fDamageForce);
        }
        fCurrentHealth -= p.fDamage;
        if (fCurrentHealth <= 0)
        {
            OnKilled();
        }
        return true;
    }// End of EnemyAI::OnHitByProjectile()

    public void OnKilled()
    {
        // Guards against a repeated kill before the deferred Destroy takes effect.
        if (bDead)
        {
            return;
        }
        bDead = true;
        // Spawn debris
        if (prefab_debrisOnDeath != null)
        {
            int iNumShrapnel = Random.Range((int)MinMax_NumShrapnels.x, (int)MinMax_NumShrapnels.y + 1);
            for (int i = 0; i < iNumShrapnel; i++)
            {
                GameObject obj = Instantiate(prefab_debrisOnDeath);
                obj.transform.position = transform.position;
                DebrisComponent dc = obj.GetComponent<DebrisComponent>();
                dc.Launch();
            }
        }

        TM_AudioManager.PlayClip(clip_OnDeath);

        theGame.AddScore(iScoreValue);
        // The loot roll is separate from the health bonus below; for example, MaxHealth 1000 with
        // a successful roll gives 11 spawns.
        if (Random.value <= ChanceOfLoot)
        {
            theGame.SpawnCollectablesFromTreasureHex(transform.position);
        }

        // Add Bonus if more than the glib enemies die
        if (MaxHealth >= 1000)
        {
            // MaxHealth of 1000 or more gives ten extra spawns; 200 to 999 gives one.
            for (int i = 0; i < 10; i++)
            {
                theGame.SpawnCollectablesFromTreasureHex(transform.position);
            }
        }
        else if (MaxHealth >= 200)
        {
            theGame.SpawnCollectablesFromTreasureHex(transform.position);
        }

        Destroy(gameObject);
    }// End of EnemyAI:: OnKilled()

    public void HitByClearingRing(Vector3 vFromVector)
    {
        if (myAIMovement != null)
        {
            // The impulse is 48 to 60 along the outward direction from the ring.
            myAIMovement.AddImpulse(vFromVector * Random.Range(60 * .8f, 60 * 1f));
        }
        TM_Weapon weapon = GetComponent<TM_Weapon>();
        if (weapon != null)
        {
            // Stops the weapon's firing flag, interrupting a burst in progress.
            weapon.bIsFiring = false;
        }
    }
}// End of EnemyAI class

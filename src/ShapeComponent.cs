/*
 * Gives a player shape piece a settled local offset that it can glide to, a shield mode that
 * switches its box collider and blocking together, and a spin-away exit. Update places the piece
 * at the settled offset plus a one-frame adjustment. Hits arrive through the combat component's
 * callback registered in Start. Only damaging projectiles count, and the player is told of a block
 * only while the shield is active. When a move coroutine finishes, its target becomes the new
 * settled offset.
 */
using UnityEngine;
using System.Collections;

public class ShapeComponent : MonoBehaviour
{
    PlayerController myPlayer;

    bool bActive;
    BoxCollider2D myCollision;
    TM_CombatComponent myCC;

    public TM_Weapon airWeapon;
    public TM_Weapon groundWeapon;
    Vector3 vCoreOffset;
    public Vector3 vPositionAdjustment;

    void Awake()
    {
        // Finds the object named "Player" once; if none exists, GetComponent is called on null and
        // Awake throws.
        myPlayer = GameObject.Find("Player").GetComponent<PlayerController>();
        myCollision = GetComponent<BoxCollider2D>();
        myCC = GetComponent<TM_CombatComponent>();
    }

    void Start()
    {
        if(myCC != null)
        {
            // Hits reach OnHitByProjectile only through this registration; without a combat
            // component the piece never reports hits.
            myCC.AddOnHitFunction(OnHitByProjectile);
        }
    }

    void Update()
    {
        transform.localPosition = vCoreOffset + vPositionAdjustment;
        // Cleared right after use, so a nudge lasts one frame; callers must set it again every
        // frame to hold it.
        vPositionAdjustment = Vector3.zero;
    }

    public bool OnHitByProjectile(TM_Projectile p)
    {
        if (p.fDamage <= 0f)
            return false;       // don't wake up for non-damage.

        // if shield is on, block.
        if (bActive)
        {
            myPlayer.OnBlockedEnemyShot();
        }

        // return true because we were hit.  We always return true if damage was taken
        // because we want to wake up and report to the player that we were hit.
        return true;
    }

    public void EnableSquareShieldBlockingAction()
    {
        if(myCollision != null)
            myCollision.enabled = true;
        bActive = true;
    }

    public void DisableSquareShieldBlockingAction()
    {
        if(myCollision != null)
            myCollision.enabled = false;
        bActive = false;
    }

    public void MoveToNewTransformOffset(Vector3 vNewPosition)
    {
        Vector3 vStartPosition = transform.localPosition;
        StartCoroutine(MoveToNewPositionCoroutine(vStartPosition, vNewPosition, 0.5f));
    }

    IEnumerator MoveToNewPositionCoroutine(Vector3 vStartPosition, Vector3 vNewPosition, float fTransTime)
    {
        float fTime = 0f;
        // A random direction in the XY plane: a sphere point with z dropped, rescaled to length
        // one.
        Vector3 vKickDir = Random.onUnitSphere;
        vKickDir.z = 0f;
        vKickDir.Normalize();

        Vector3 vFakePosition = vStartPosition;

        while (fTime < fTransTime)
        {
            // The drifting start point moves 3 units per second along the kick while the lerp
            // weight climbs from 0 to 1, so the piece bows outward before settling. Halfway
            // through (0.25 s of 0.5 s) the start has drifted about 0.75 units and the piece sits
            // midway between it and the target.
            vFakePosition += vKickDir * 3f * Time.deltaTime;
            Vector3 vNewPos = Vector3.Lerp(vFakePosition, vNewPosition, fTime / fTransTime);

            transform.localPosition = vNewPos;

            fTime += Time.deltaTime;

            yield return null;
        }
        // Snaps to the exact target, because the last frame's lerp weight is still below 1.
        transform.localPosition = vNewPosition;

        // Update adds the adjustment to this base from now on. Coroutines resume after Update, so
        // during the move this coroutine's position wins each frame.
        vCoreOffset = vNewPosition;
    }

    // for player shields separated by shapeshift, launch them into space to fade.
    public void LaunchIntoSpace()
    {
        DisableSquareShieldBlockingAction();
        StartCoroutine(LaunchIntoSpace_Coroutine());

        // The one-second destroy also ends the endless coroutine below.
        Destroy(gameObject, 1f);
    }

    IEnumerator LaunchIntoSpace_Coroutine()
    {
        bActive = false;
        Vector3 vKickDir = Random.onUnitSphere;
        vKickDir.z = 0f;
        vKickDir.Normalize();

        while(true)
        {
            // Flies out at 8 units per second while spinning 720 degrees per second, until the
            // object is destroyed.
            transform.position += vKickDir * 8f * Time.deltaTime;
            Vector3 vRot = transform.rotation.eulerAngles;
            vRot.z += 720f * Time.deltaTime; // spinnnnn.
            transform.rotation = Quaternion.Euler(vRot);

            yield return null;
        }
    }
}

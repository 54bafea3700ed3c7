/*
 * Screen-clearing ring triggered by ExpandRing. It plays a one-shot ring animation through a
 * shader property. It flings enemy-layer projectiles within range outward and destroys them after
 * half a second. It also knocks back every enemy within 30 units. The sprite stays hidden except
 * while the animation coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClearEnemyProjectilesRing : MonoBehaviour
{
    public float fClearProjectilesRange = 100;

    public float RingExpandTime;

    private SpriteRenderer mySpriteRenderer;

    private void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        // Hidden until ExpandRingCoroutine turns it on.
        mySpriteRenderer.enabled = false;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ExpandRing()
    {
        StartCoroutine(ExpandRingCoroutine(RingExpandTime));
        // Clear enemy projectiles
        TM_Projectile[] projs = GameObject.FindObjectsOfType<TM_Projectile>();
        for (int i = 0; i < projs.Length; i++)
        {
            if (projs[i].gameObject.layer == LayerMask.NameToLayer("EnemyProjectile"))
            {
                Vector3 vDist = projs[i].transform.position - transform.position;
                vDist.z = 0;
                // Squared comparison; with the default of 100, projectiles farther than 100 units
                // are left untouched.
                if(vDist.sqrMagnitude > fClearProjectilesRange * fClearProjectilesRange)
                {
                    continue;
                }
                vDist.Normalize();
                // With bLetSomeoneElseMoveMe off and a new speed and direction, the projectile
                // flies straight away from the ring center at 50 to 80.
                projs[i].bLetSomeoneElseMoveMe = false;
                projs[i].fSpeed = Random.Range(50f, 80f);
                projs[i].vDirection = vDist;
                Destroy(projs[i].gameObject, .5f);
            }
        }

        EnemyAI[] enemies = GameObject.FindObjectsOfType<EnemyAI>();
        for (int i = 0; i < enemies.Length; i++)
        {
            Vector3 vDist = enemies[i].transform.position - transform.position;
            vDist.z = 0;
            // A fixed 30-unit knockback radius, separate from fClearProjectilesRange.
            if (vDist.sqrMagnitude < 30 * 30)
            {
                vDist.Normalize();                
                enemies[i].HitByClearingRing(vDist);
            }
        }
    }

    IEnumerator ExpandRingCoroutine(float fExpandTime)
    {
        mySpriteRenderer.enabled = true;
        // .material returns this renderer's own material instance, so changing the radius affects
        // only this ring.
        Material mat = mySpriteRenderer.material;
        float fTime = 0;
        while (fTime < fExpandTime)
        {
            // The radius rises from 0 to 0.5 over fExpandTime seconds, then resets to 0 when the
            // sprite is hidden.
            mat.SetFloat("_RingRadius", Mathf.Lerp(0, .5f, fTime / fExpandTime));
            fTime += Time.deltaTime;
            yield return null;
        }
        mat.SetFloat("_RingRadius", 0);
        mySpriteRenderer.enabled = false;
    }
}

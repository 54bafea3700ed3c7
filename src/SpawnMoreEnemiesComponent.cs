/*
 * Lets an enemy's alternate fire release a burst of extra enemies, hooked to its EnemyAI in Start.
 * A request is refused when the player is more than 50 units away. Otherwise a coroutine spawns a
 * random number of prefabs at the enemy's position, kicks each one outward and waits between
 * spawns.
 */
using UnityEngine;
using System.Collections;
using System;

public class SpawnMoreEnemiesComponent : MonoBehaviour
{
    EnemyAI myAI;

    public GameObject Prefab_MensToSpawn;
    public Vector2 MinMax_NumToSpawn;

    public float TimeBetweenSpawns;
    
    void Awake()
    {
        myAI = GetComponent<EnemyAI>();
    }

    void Start()
    {
        if (myAI != null)
        {
            myAI.AddAltFireFunction(OnSpawnMyMens);
        }
    }

    public bool OnSpawnMyMens(GameObject spawnObject)
    {
        // Looks the player up by name on every request.
        PlayerController p = (GameObject.Find("Player")).GetComponent<PlayerController>();
        Vector3 vDist = p.transform.position - transform.position;

        // Squared distances avoid a square root; 50 * 50 means a 50-unit radius.
        if (vDist.sqrMagnitude > 50f*50f)
            return false;
        
        // The position is captured now, so every spawn of this burst appears where the enemy stood
        // when asked, even if it moves.
        StartCoroutine(SpawnMensCoroutine(transform.position));
        return true;
    }

    IEnumerator SpawnMensCoroutine(Vector3 vSpawnPosition)
    {
        // The integer Range excludes its upper bound, so +1 makes y inclusive: x = 2, y = 4 gives
        // 2, 3 or 4 spawns.
        int iNumToSpawn = UnityEngine.Random.Range((int)MinMax_NumToSpawn.x, (int)MinMax_NumToSpawn.y + 1);
        for (int i = 0; i < iNumToSpawn; i++ )
        {
            GameObject newMans = Instantiate(Prefab_MensToSpawn);
            newMans.transform.position = vSpawnPosition;

            AIMove_Base moveComponent = newMans.GetComponent<AIMove_Base>();
            if(moveComponent != null)
            {
                // A random unit direction; each new enemy gets an impulse of length 30 along it.
                Vector2 vKickDir = UnityEngine.Random.insideUnitCircle;
                vKickDir.Normalize();

                moveComponent.AddImpulse(vKickDir * 30f);
            }

            yield return new WaitForSeconds(TimeBetweenSpawns);
        }
    }
}

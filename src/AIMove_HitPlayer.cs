/*
 * Enemy movement that heads straight for the player's vGamePosition through the base inertia,
 * turns to face the player, and randomly leaves smoke debris behind it.
 */
using UnityEngine;

public class AIMove_HitPlayer : AIMove_Base
{
    private Vector3 vCurrentGoal;

    private PlayerController _attackTarget;


    public GameObject Prefab_Smoke;

    // Update is called once per frame
    void Update()
    {
        // The player is looked up by object name only while no target is cached.
        _attackTarget = _attackTarget == null ? GameObject.Find("Player").GetComponent<PlayerController>() : _attackTarget;

        UpdateMovement(_attackTarget);

        // About 35% of frames spawn a smoke puff, so the amount of smoke follows the frame rate.
        if(Random.value < .35f) 
        {
            GameObject pfx = Instantiate(Prefab_Smoke);
            pfx.transform.position = transform.position;
            DebrisComponent dc = pfx.GetComponent<DebrisComponent>();
            dc.Launch();
        }
    }

    public override void UpdateMovement(PlayerController attackTarget)
    {
        // Face target
        FaceObject(attackTarget);

        // Choose Target
        vCurrentGoal = attackTarget.vGamePosition;

        // Apply Velocity
        ApplyInertiaTowardsGoalPosition(vCurrentGoal);

        DecayInertia();

        transform.position += vMoveInertia * Time.deltaTime;
    }
}

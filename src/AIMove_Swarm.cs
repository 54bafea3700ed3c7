/*
 * Movement that circles the player. It picks a random goal on a ring around the player (6 to 10
 * units by default) and accelerates toward it using the base inertia. It picks a new goal when a
 * random timer runs out or when the player has moved too far from the current goal.
 */
using UnityEngine;

public class AIMove_Swarm : AIMove_Base
{
    [Header("Swarm Behavior")]
    public Vector2 MinMaxTime_NewGoal;
    public Vector2 MinMaxRange_Target = new Vector2(6, 10);
    public float DistanceToBeginChase = 14;

    private float fTimeTillChangeGoal;
    private Vector3 vCurrentGoal;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void PickGoalNearTarget(GameObject target)
    {
        Vector3 vTargetPosition = target.transform.position;

        Vector3 vAnywhereAroundTheTarget = Random.onUnitSphere;
        vAnywhereAroundTheTarget.z = 0;
        vAnywhereAroundTheTarget.Normalize();

        // Z is zeroed and the vector renormalized so the offset is a flat unit direction, scaled
        // by a distance between MinMaxRange_Target x and y.
        vCurrentGoal = vTargetPosition + vAnywhereAroundTheTarget * Random.Range(MinMaxRange_Target.x, MinMaxRange_Target.y);
        fTimeTillChangeGoal = Random.Range(MinMaxTime_NewGoal.x, MinMaxTime_NewGoal.y);
    }

    public override void UpdateMovement(PlayerController attackTarget)
    {
        // Face target
        FaceObject(attackTarget);


        // Chose Target
        if (fTimeTillChangeGoal <= 0 ||
         ((vCurrentGoal - attackTarget.transform.position).sqrMagnitude > (DistanceToBeginChase * DistanceToBeginChase)))
        {
            PickGoalNearTarget(attackTarget.gameObject);
        }
        fTimeTillChangeGoal -= Time.deltaTime;

        // Apply Velocity
        ApplyInertiaTowardsGoalPosition(vCurrentGoal);

        DecayInertia();

        transform.position += vMoveInertia * Time.deltaTime;
    }// End of AIMove_Swarm::UpdateMovement()
}// End of AIMove_Swarm class

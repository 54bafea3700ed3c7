/*
 * Two-state movement that does not use the base inertia. The wait state spins the object at a
 * random speed for a random time. The move state then slides it by interpolation to a random
 * nearby point and returns to waiting. Start enters the wait state, and each state change rerolls
 * its duration and parameters from the MinMax ranges (x is the minimum, y the maximum).
 */
using UnityEngine;

public class AIMove_Hovertank : AIMove_Base
{
    /*
     * Represents a hovertank sort of thing that alternates between rotating and flying around
        Never lets started moving drift / inertia
    */

    [Header("Hot Tank Action")]
    public Vector2 MinMax_TimeInWaitState;
    public Vector2 MinMax_TimeToMoveToGoal;
    public Vector2 MinMax_NewGoalSelectRange;
    public Vector2 MinMax_RotationSpeedWhenIdle;
    /// <summary>
    /// When set, each move goes along the current up axis, facing the player is skipped, and
    /// AllowTurningToFire returns false.
    /// </summary>
    public bool bOnlyMoveInFacingDirection;

    private ETankMoveState movementState;
    /// <summary>
    /// Counts down from fMaxTimeThisState; the ratio between the two drives the slide in the move
    /// state.
    /// </summary>
    private float fStateTimeRemaining;
    private float fMaxTimeThisState;

    private Vector3 vStartMovePosition;
    private Vector3 vEndMovePosition;

    private float fFunRotationSpeed;

    public override bool AllowTurningToFire()
    {
        return !bOnlyMoveInFacingDirection;
    }

    // Use this for initialization
    void Start()
    {
        ChangeToStationary();
    }

    public override void UpdateMovement(PlayerController attackTarget)
    {

        switch (movementState)
        {
            case ETankMoveState.not_so_much_with_the_moving:

                // Adds to the current Z angle, so the spin builds up across frames.
                float fOldAngle = transform.rotation.eulerAngles.z;
                fOldAngle += fFunRotationSpeed * Time.deltaTime;
                transform.rotation = Quaternion.Euler(0, 0, fOldAngle);

                fStateTimeRemaining -= Time.deltaTime;
                if(fStateTimeRemaining <= 0)
                {
                    ChangeToMoving();
                }

                break; // End of waiting

            case ETankMoveState.moving:

                // Move vertex along
                transform.position = Vector3.Lerp(vEndMovePosition, vStartMovePosition, fStateTimeRemaining / fMaxTimeThisState);

                fStateTimeRemaining -= Time.deltaTime;
                if (fStateTimeRemaining <= 0)
                {
                    ChangeToStationary();
                }

                break; // End of moving
        }


    }

    protected override void FaceObject(PlayerController faceMe)
    {
        if(bOnlyMoveInFacingDirection)
        {
            return;
        }

        base.FaceObject(faceMe);
    }

    private void ChangeToMoving()
    {
        movementState = ETankMoveState.moving;

        vStartMovePosition = transform.position;
        // The end point starts at the current position, and the random offset below is added to
        // it.
        vEndMovePosition = transform.position;

        Vector3 vNewEndPosition = UnityEngine.Random.onUnitSphere;
        vNewEndPosition.z = 0;
        vNewEndPosition.Normalize();
        if(bOnlyMoveInFacingDirection)
        {
            // The random direction is replaced by the up axis that the spin state left behind.
            vNewEndPosition = transform.up;
        }
        vEndMovePosition += vNewEndPosition * Random.Range(MinMax_NewGoalSelectRange.x, MinMax_NewGoalSelectRange.y);

        fMaxTimeThisState = Random.Range(MinMax_TimeToMoveToGoal.x, MinMax_TimeToMoveToGoal.y);
        fStateTimeRemaining = fMaxTimeThisState;
    }

    private void ChangeToStationary()
    {
        movementState = ETankMoveState.not_so_much_with_the_moving;

        fFunRotationSpeed = Random.Range(MinMax_RotationSpeedWhenIdle.x, MinMax_RotationSpeedWhenIdle.y);

        fMaxTimeThisState = Random.Range(MinMax_TimeInWaitState.x, MinMax_TimeInWaitState.y);
        fStateTimeRemaining = fMaxTimeThisState;
    }
}

/*
 * Base enemy movement that keeps a shared velocity, vMoveInertia, for its subclasses. A subclass's
 * UpdateMovement first pushes that velocity toward a goal with ApplyInertiaTowardsGoalPosition,
 * then calls DecayInertia, then adds the velocity times deltaTime to its own position. AddImpulse
 * lets hits change the same velocity from outside.
 */
using UnityEngine;

public class AIMove_Base : MonoBehaviour
{
    /// <summary>
    /// Velocity in units per second. Acceleration, decay and impulses all change this value, and
    /// subclasses apply it to the position.
    /// </summary>
    protected Vector3 vMoveInertia;
    public float MaxMoveSpeed = 10;
    public float Acceleration = 8;
    public float SpeedDecay = 2;

    /// <summary>
    /// EnemyAI reads this before a burst; returning false makes it set the burst direction as a
    /// vector instead of rotating the turret.
    /// </summary>
    public virtual bool AllowTurningToFire() { return true; } // Some movements may not be comfortable with the idea of turning into projectiles before firing 

    public virtual void UpdateMovement(PlayerController attackTarget)
    {
        
    }

    protected virtual void FaceObject(PlayerController faceMe)
    {
        Vector3 vDirection = faceMe.transform.position - transform.position;
        vDirection.Normalize();

        // From https://answers.unity.com/questions/944696/rotate-an-object-to-face-the-player-in-360-degrees.html
        Vector2 direction = vDirection;
        // Vector2.Angle is unsigned (0 to 180), so targets to the right are mirrored; a target
        // straight right gives 90, which becomes 270 and turns the up axis to point right.
        float angle = Vector2.Angle(Vector2.up, direction);
        // For projecting behind the rotation
        if (direction.x > 0)
            angle = 360 - angle;

        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void AddImpulse(Vector3 vNewImpulse)
    {
        vMoveInertia += vNewImpulse;
    }

        protected virtual void ApplyInertiaTowardsGoalPosition(Vector3 vGoalPosition)
    {
        Vector3 vMoveDirection = vGoalPosition - transform.position;
        // Flattened so acceleration stays in the XY plane.
        vMoveDirection.z = 0;
        vMoveDirection.Normalize();
        vMoveInertia += vMoveDirection * Acceleration * Time.deltaTime;

        // Clamp max speed
        float magnitude = vMoveInertia.magnitude;
        // Only X and Y are rescaled; for example, inertia (12,16) with MaxMoveSpeed 10 has
        // magnitude 20 and becomes (6,8).
        if (magnitude > MaxMoveSpeed)
        {
            vMoveInertia.x = (vMoveInertia.x / magnitude) * MaxMoveSpeed;
            vMoveInertia.y = (vMoveInertia.y / magnitude) * MaxMoveSpeed;
        }
    }

    protected void DecayInertia()
    {
        // Decay is applied per axis by SpeedDecay*deltaTime rather than along the velocity
        // direction, so the X and Y parts shrink at the same rate.
        if (vMoveInertia.x > 0)
        {
            vMoveInertia.x -= SpeedDecay * Time.deltaTime;
        }
        if (vMoveInertia.x < 0)
        {
            vMoveInertia.x += SpeedDecay * Time.deltaTime;
        }
        if (vMoveInertia.y > 0)
        {
            vMoveInertia.y -= SpeedDecay * Time.deltaTime;
        }
        if (vMoveInertia.y < 0)
        {
            vMoveInertia.y += SpeedDecay * Time.deltaTime;
        }

        // Snaps to zero once the speed drops below 0.01, whose square is 0.0001.
        if (Mathf.Abs(vMoveInertia.sqrMagnitude) < .0001f)
        {
            vMoveInertia = Vector3.zero;
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's shape-shifting ship: a core that carries the shape pieces it collects. As a tank
/// (square form) it is slow and shells the ground; as a jet (triangle form) it is fast, shoots the
/// air, blocks shots with its square pieces and charges a laser from the blocks.
/// </summary>
[RequireComponent(typeof(TM_CombatComponent))]
public class PlayerController : MonoBehaviour
{
    public EShipForm currentForm;
    // The ship's place in the game; the camera and homing missiles follow it.
    public Vector3 vGamePosition;

    [Header("Movement")]
    [Space(18)]
    public float TankMoveSpeed = 12f;
    public float JetMoveSpeed = 36f;

    [Header("Pieces")]
    [Space(18)]
    [Tooltip("One piece prefab per EShipForm, in its order: square, triangle, circle")]
    public GameObject[] Prefab_Pieces = new GameObject[3];

    [Header("Laser")]
    [Space(18)]
    public TM_Weapon LaserWeapon;
    public int BlockedShotsToChargeLaser = 5;

    GameManager theGame;
    TM_CombatComponent myCC;

    // The pieces held, one list per EShipForm.
    List<ShapeComponent>[] myPieces;
    int iBlockedShots;
    bool bLeftTriggerHeld;
    Vector2 vFacing = Vector2.up;

    void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
        myCC = GetComponent<TM_CombatComponent>();
        myPieces = new List<ShapeComponent>[] { new List<ShapeComponent>(), new List<ShapeComponent>(), new List<ShapeComponent>() };
    }

    void Start()
    {
        myCC.AddOnHitFunction(OnHitByProjectile);
    }

    void Update()
    {
        // Move at the form's speed. The weapons add that velocity to their shots.
        Vector2 vStick = TM_InputManager.GetLeftStickNormalizedForWorldMovement();
        Vector2 vVelocity = vStick * (currentForm == EShipForm.triangle ? JetMoveSpeed : TankMoveSpeed);
        vGamePosition += (Vector3)vVelocity * Time.deltaTime;
        transform.position = vGamePosition;
        if (vStick != Vector2.zero)
        {
            vFacing = vStick;
        }

        // Shift only on the frame the left trigger is pulled, not while it is held.
        bool bLeftTriggerDown = TM_InputManager.LeftTrigger() > 0.5f;
        if (bLeftTriggerDown && !bLeftTriggerHeld)
        {
            ShiftForm();
        }
        bLeftTriggerHeld = bLeftTriggerDown;

        Vector2 vRightStick = TM_InputManager.GetRightStickNormalizedForWorldMovement();
        bool bFire = TM_InputManager.RightTrigger() > 0.5f;
        for (int iShape = 0; iShape < myPieces.Length; iShape++)
        {
            foreach (ShapeComponent piece in myPieces[iShape])
            {
                piece.airWeapon.SetVelocityAdjustmentVector(vVelocity);
                piece.groundWeapon.SetVelocityAdjustmentVector(vVelocity);

                TM_Weapon weapon;
                if (currentForm == EShipForm.triangle)
                {
                    // Jet: guns face the way the ship last moved; square pieces stand side by
                    // side, one unit apart, across the right stick's direction 2 units out.
                    weapon = piece.airWeapon;
                    weapon.transform.up = vFacing;
                    if (iShape == (int)EShipForm.square && vRightStick != Vector2.zero)
                    {
                        piece.EnableSquareShieldBlockingAction();
                        int i = myPieces[iShape].IndexOf(piece);
                        Vector2 vAcross = new Vector2(-vRightStick.y, vRightStick.x) * (i - (myPieces[iShape].Count - 1) * 0.5f);
                        piece.vPositionAdjustment = (Vector3)(vRightStick * 2f + vAcross - FormationOffset(iShape, i));
                    }
                    else
                    {
                        piece.DisableSquareShieldBlockingAction();
                    }
                }
                else
                {
                    // Tank: the right stick aims the turret.
                    weapon = piece.groundWeapon;
                    if (vRightStick != Vector2.zero)
                    {
                        weapon.transform.up = vRightStick;
                    }
                    piece.DisableSquareShieldBlockingAction();
                }

                if (bFire)
                {
                    weapon.StartBurst();
                }
            }
        }
        LaserWeapon.transform.up = vFacing;
    }// End of Update()

    void ShiftForm()
    {
        currentForm = currentForm == EShipForm.triangle ? EShipForm.square : EShipForm.triangle;
        MovePiecesToFormation();

        if (currentForm == EShipForm.triangle)
        {
            theGame.TransitionToSky(0.5f);
        }
        else
        {
            theGame.TransitionToGround(0.5f);
        }

        if (theGame.bTutorialMode)
        {
            theGame.bHasChangedShapesInTutorial = true;
        }
    }

    /// <summary>
    /// Each shape takes a ring of its own around the core, spaced evenly; the current form's shape
    /// takes the inner ring.
    /// </summary>
    void MovePiecesToFormation()
    {
        for (int iShape = 0; iShape < myPieces.Length; iShape++)
        {
            for (int i = 0; i < myPieces[iShape].Count; i++)
            {
                myPieces[iShape][i].MoveToNewTransformOffset(FormationOffset(iShape, i));
            }
        }
    }

    Vector2 FormationOffset(int iShape, int i)
    {
        float fRadius = iShape == (int)currentForm ? 1f : (iShape == (int)EShipForm.circle ? 2f : 3f);
        return TM_Utilities.Rotate2DVector(Vector2.up * fRadius, 360f * i / myPieces[iShape].Count);
    }

    public void AddShape(EShipForm shape, int iCount)
    {
        if (iCount <= 0)
        {
            return;
        }

        for (int i = 0; i < iCount; i++)
        {
            GameObject goPiece = Instantiate(Prefab_Pieces[(int)shape]);
            goPiece.transform.parent = transform;
            goPiece.transform.localPosition = Vector3.zero;
            myPieces[(int)shape].Add(goPiece.GetComponent<ShapeComponent>());
        }
        MovePiecesToFormation();
    }

    /// <summary>
    /// True until the ship holds at least one piece of each of the three shapes.
    /// </summary>
    public bool NotStartGameAssembledYet()
    {
        return myPieces[(int)EShipForm.square].Count == 0 ||
            myPieces[(int)EShipForm.triangle].Count == 0 ||
            myPieces[(int)EShipForm.circle].Count == 0;
    }

    public void PrepareForNewGame()
    {
        foreach (List<ShapeComponent> pieces in myPieces)
        {
            foreach (ShapeComponent piece in pieces)
            {
                // Cut loose and stop following the core, so the piece flies off as it fades.
                piece.transform.parent = null;
                piece.enabled = false;
                piece.LaunchIntoSpace();
            }
            pieces.Clear();
        }

        iBlockedShots = 0;
        currentForm = EShipForm.square;
        vGamePosition = Vector3.zero;
        transform.position = vGamePosition;
    }

    public void OnBlockedEnemyShot()
    {
        // A full charge fires the laser and the charge starts again.
        iBlockedShots++;
        if (iBlockedShots >= BlockedShotsToChargeLaser)
        {
            LaserWeapon.StartBurst();
            iBlockedShots = 0;
        }
    }

    /// <summary>
    /// Damaging shots cost time. Always true, so collectables (damage 0) are consumed on contact
    /// too.
    /// </summary>
    bool OnHitByProjectile(TM_Projectile p)
    {
        if (p.fDamage > 0f)
        {
            theGame.PlayerWasHit();
        }
        return true;
    }
}// End of PlayerController class

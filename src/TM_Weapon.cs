using UnityEngine;
using System.Collections.Generic;

public enum E_TM_WeaponType{
	projectile = 0,
	beam,
	hitscan
}

public class TM_Weapon : MonoBehaviour {
	// to be set in prefab inspector, cannot change weapon types once spawned
	public E_TM_WeaponType weaponType;
	[Tooltip("Pew pew!")]	public GameObject Prefab_Projectile;
	[Tooltip("Used for beam type weapons") ]	public bool bAttachProjectileToWeapon;
	[Tooltip("Offset from origin from which to launch projectiles. Typically the end of the weapon barrel")]	public Vector2 vFireOriginOffset;
			  Vector3 vFacing;
	[Tooltip("Applied to projectiles to fake 3D in our 2D world")]	public int iFakeAltitude;

	[Tooltip("Minimum time between trigger pulls and burst starts")]	public float CooldownTime;
		float fCooldownRemaining;

	[Space(12)][Header("Burst Fire")]
	[Tooltip("Number of fire events generated from one pull of the trigger.")]	public int ShotsPerBurst;
	[Tooltip("Delay between each fire event generated")]	public float DelayBetweenShots;
			 /// <summary>
			 /// Starts at 0, so the first StartBurst fires one shot and only then loads
			 /// ShotsPerBurst through ResetBurst.
			 /// </summary>
			 int iShotsLeftInBurst;
	protected float fShotDelay;
	[Tooltip("Use for spread fire to launch multiple projectiles per fire event")]	public List<float> AnglesToFireMultipleProjectilesFrom;
	[Tooltip("Inaccuracy measured in degrees of variance. Use for spray weapons.")]	public float ShotInaccuracy;
	
	[Tooltip("Multiplier for base projectile speed")] public float ProjectileSpeedMultiplier = 1.0f;

	[Space(12)][Header("Beam Data")]
	public float BeamLength_Units = 10; //this is just a default, but can be modified to change beam length
	public float BeamWidth_Units = 1; // beam width measured in units

	TM_Projectile attachedBeam;

	[HideInInspector]	public bool bIsFiring = false;
	public bool bSilent = false;

	// don't want projectiles to be too heavily influenced by owning gameobject, but, since we're in 2D, the owning object has to move to avoid being hit by its own projectile.
	// This Vector lets that object's dominate inertia vectors be added to the projectile before it leaves a source
	Vector2 vProjectileVelocityAdjustmentFromOwnerMovement;

	[HideInInspector] public Vector3 vForceBurstToThisVector = Vector3.zero;
#region BEHAVIOR
	protected virtual void Start () {
		
	}
	protected virtual void Update () {
		// projectiles
		switch (weaponType) {
		case E_TM_WeaponType.beam:
			// if beam died...
			if (attachedBeam == null) {
				bIsFiring = false;
			}
			else {
				HandleBeamProjectile(attachedBeam);
			}
			break;
		case E_TM_WeaponType.projectile:
			if (bIsFiring == true) {
				TickDownShots();
			}
			break;
		default:
			break;
		}
		// Counts down even while a burst is running; only StartBurst checks it, so queued burst
		// shots keep firing.
		if (fCooldownRemaining > 0) {
			fCooldownRemaining -= Time.deltaTime;
		}
	}
	
	//cue the weapon!
	public virtual void StartBurst() {
		if (fCooldownRemaining > 0) {
			return;
		}
		// Timed from the trigger pull, so the cooldown overlaps the burst's own shot delays.
		fCooldownRemaining = CooldownTime;

		// passes off shooting to derived class
		Fire();
		
		// The StartBurst shot counts toward the burst. With ShotsPerBurst 3, Update fires the
		// other 2, DelayBetweenShots apart.
		iShotsLeftInBurst--;
		
		if (iShotsLeftInBurst <= 0) {
			ResetBurst();
			bIsFiring = false;
		}
		else {
			bIsFiring = true;
		}
	}
	
	//Reset burst for another go
	protected void ResetBurst() {
		iShotsLeftInBurst = ShotsPerBurst;
		fShotDelay = 0;
	}
	
	//Update shots left before handing off to Fire()
	void TickDownShots() {
		fShotDelay -= Time.deltaTime;
		
		if (fShotDelay <= 0) {
			fShotDelay = DelayBetweenShots;
			Fire();
			iShotsLeftInBurst--;
			if (iShotsLeftInBurst <= 0) {
				ResetBurst();
				bIsFiring = false;
			}
		}
	}

// fire one shot as per the class definition. If the shot is a beam weapon, track beam endpoint and update it appropriately.
	protected virtual void Fire() {
		// accumulate the inaccuracy/variance here so that it applies to all deviant shots if multiple proctiles are launched
		float fAngleDeviance = Random.Range(-ShotInaccuracy, ShotInaccuracy);
		
	// single fire
		FireOneShot(fAngleDeviance);

	// multiple fire
		if (AnglesToFireMultipleProjectilesFrom != null && AnglesToFireMultipleProjectilesFrom.Count > 0) {	
			// Each listed angle adds a projectile on top of the base shot, so two angles give
			// three projectiles per fire event.
			foreach (float f in AnglesToFireMultipleProjectilesFrom) {
				FireOneShot(f + fAngleDeviance);
			}
		}

		fShotDelay = DelayBetweenShots;
	}
	
	// handles one shot as a function of weapon type. Returns the projectile class
	protected virtual TM_Projectile FireOneShot(float deviateAngle) {
		GameObject go = Instantiate(Prefab_Projectile);
		TM_Projectile p = go.GetComponent<TM_Projectile>();
		
		// Beam shots skip speed, direction and Launch, so the launch clip is played here instead.
		if (weaponType == E_TM_WeaponType.beam) {
			TM_AudioManager.PlayClip(p.clip_launchClip);
			HandleBeamProjectile(p);
			return p;
		}
		
		Vector3 newPos = transform.position;
		if (vFireOriginOffset != Vector2.zero) {
			// rotate offset to gun facing
			Vector2 rotateMe = TM_Utilities.Rotate2DVector(vFireOriginOffset, transform.rotation.eulerAngles.z);
			newPos.x += rotateMe.x;
			newPos.y += rotateMe.y;
		}
		 // set position before launch; Launch() places own collider
		p.transform.position = newPos;

		p.fSpeed = Random.Range(p.MinMax_ProjectileSpeed.x, p.MinMax_ProjectileSpeed.y);
		p.fSpeed *= ProjectileSpeedMultiplier; // for assigning a ramping speed to the shots ala star fox 64 lazars
		p.iFakeAltitude = iFakeAltitude;

		// we always fire in out direction
		Vector3 burstDirection = transform.up.normalized;
		// The forced direction replaces facing, but the deviation below still applies to it.
		if (vForceBurstToThisVector != Vector3.zero) { // forced down even further by subclasses
			burstDirection = vForceBurstToThisVector.normalized;
		}
		
		if (deviateAngle != 0.0f) {
			// Only x and y are rotated; z keeps the value it had before.
			Vector2 rotateMe = (Vector2)burstDirection; // compiler's freaking out about the vector2, so do this instead
			rotateMe = TM_Utilities.Rotate2DVector(rotateMe, deviateAngle);
			
			burstDirection.x = rotateMe.x;
			burstDirection.y = rotateMe.y;
		}
		p.vDirection = burstDirection;

		// attach projectile to weapon, so it can be rotated about the weapon's base
		if (bAttachProjectileToWeapon) {
			go.transform.parent = transform; // attach projectile to weapon
		}

		// Only the owner's velocity along the shot direction changes speed. Moving at 4 along it
		// adds 4, across it adds 0, against it subtracts 4. A zero adjustment changes nothing.
		Vector2 velocityComponentThatWillChangeSpeed = vProjectileVelocityAdjustmentFromOwnerMovement.normalized;
		float magnitudeToModifySpeedWith = vProjectileVelocityAdjustmentFromOwnerMovement.magnitude;

		float finalMagnitude = Vector2.Dot( velocityComponentThatWillChangeSpeed, p.vDirection ) * magnitudeToModifySpeedWith;
		p.fSpeed += finalMagnitude;
		
		p.Launch(p.transform.position, bSilent);
		return p;
	}

// modify a projectile designed with a plane: always face to the right and assume an X of 1.0 is intended to be the facing direction.
	void HandleBeamProjectile(TM_Projectile p) {
		bIsFiring = true;
		attachedBeam = p;
		// Called every frame while the beam lives, so position and scale are rebuilt on each call.
		p.bLetSomeoneElseMoveMe = true; // don't let an update loop just move us with inertia, we're adjusting the movement (if necessary) for each fire cycle

		MeshRenderer mr = p.GetComponent<MeshRenderer>();
		mr.enabled = true;
		mr.sortingLayerName = "Lazar";

		Vector3 newPos = transform.position;
		if (vFireOriginOffset != Vector2.zero) {
			// rotate offset to gun facing
			Vector2 rotateMe = TM_Utilities.Rotate2DVector(vFireOriginOffset, transform.rotation.eulerAngles.z);
			newPos.x += rotateMe.x;
			newPos.y += rotateMe.y;
		}
		
		// Beams always follow transform.up and ignore vForceBurstToThisVector and inaccuracy.
		Vector3 vEndPos = newPos + transform.up * BeamLength_Units;

		Vector3 vBeamDelta = vEndPos - newPos;
		vBeamDelta.Normalize();

		Vector3 vBeamMidPoint = newPos;
		// For length 10 the midpoint is 5 units out. This spans origin to end only for a mesh one
		// unit long along X and centred on its pivot.
		vBeamMidPoint += vBeamDelta * BeamLength_Units * 0.5f;
		p.transform.position = vBeamMidPoint;
		
		p.transform.right = vBeamDelta;
		
		Debug.Log("vBeamDelta issss " + vBeamDelta);
		
		// treating x scalar as "forward"
		Vector3 vBeamScale = p.transform.localScale;
		vBeamScale.x = BeamLength_Units;
		// Adds 0.1 to 0.3 on every call, so width 1 flickers between 1.1 and 1.3.
		vBeamScale.y =  BeamWidth_Units + ( 0.1f + ( Random.value * 0.2f ) );
		p.transform.localScale = vBeamScale;
		
		// handle texture tiling based on length of beam
		Material mat = p.GetComponent<MeshRenderer>().material;
		// Length 10 and width 1 give 10 / 8 = 1.25 repeats. A width of zero divides by zero.
		float fTexTilingScale = BeamLength_Units / (8.0f * BeamWidth_Units);
		mat.mainTextureScale = new Vector2(fTexTilingScale, 1.0f);
		
		Vector2 vSetOffsetTemp = mat.mainTextureOffset;
		
		// Scrolls leftward by a random amount each frame, up to 12.05 times smoothDeltaTime.
		vSetOffsetTemp.x += Time.smoothDeltaTime * Random.value * -12.05f;
		mat.mainTextureOffset = vSetOffsetTemp;
		// end beam stuff
	}

	/// <summary>
	/// Kept until replaced, so the owner must set it again whenever its movement changes.
	/// </summary>
	public void SetVelocityAdjustmentVector(Vector2 vAdjustment) {
		vProjectileVelocityAdjustmentFromOwnerMovement = vAdjustment;
	}
#endregion

}

/*
 * Moving trigger projectile. Each frame it moves along vDirection at fSpeed, turns to face that
 * way and scales by SizeDeltaOverTime, unless bLetSomeoneElseMoveMe leaves movement and rotation
 * to other code. When it enters a trigger it asks the hit object's TM_CombatComponent whether it
 * may be destroyed, runs its own hit callbacks, spawns the impact prefab and is normally
 * destroyed. Awake must run before any callbacks are added, and destruction after a random
 * lifetime is always scheduled.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_Projectile : MonoBehaviour
{
	public Vector3 vDirection;

	public Vector2 MinMax_ProjectileSpeed;
	[HideInInspector] public float fSpeed;
	public float SizeDeltaOverTime = 0.0f;

	public float fDamage = 1.0f;
	public float fDamageForce = 10.0f;

	public GameObject Prefab_Impact;

	public bool bAlwaysRotateUp = false;

	public Vector2 MinMax_Lifetime;

	public bool DontDestroyOnHit = false;
	public float DamageEveryThisOften;

	/// <summary>
	/// Set on the first trigger entry when this projectile moves itself; once set, OnTriggerStay2D
	/// does nothing.
	/// </summary>
	protected bool bPayloadSpent = false;
	/// <summary>
	/// Seconds left until the next repeated hit. It starts at 0, counts down in Update only when
	/// DontDestroyOnHit is set, and is reset to DamageEveryThisOften after each stay hit.
	/// </summary>
	protected float fDeliverPayloadTick = 0.0f;

	protected GameObject targetObject = null;

	public AudioClip				clip_launchClip;
	public AudioClip				clip_impactClip;
	public AudioClip				clip_onDestroy;
	protected AudioSource			audioSource;

	protected Vector3 vWorldPosition;

	public bool					bLetSomeoneElseMoveMe;

	// used to fake vertical space
	public int					iFakeAltitude = 0;

	private List<System.Action> listOnDestroy;
	private List<System.Action<GameObject>> listOnHitObject;
	
	public void Awake()
	{
		audioSource = GetComponent<AudioSource> ();
		if (audioSource != null) {
			// Volume is read from the audio manager once, at Awake.
			audioSource.volume = TM_AudioManager.GetSFXVolume ();
		}

		listOnDestroy = new List<System.Action> ();
		listOnHitObject = new List<System.Action<GameObject>> ();
	}

	// Use this for initialization
	public virtual void Start ()
	{
	    // random lifetime
		float fRandomLifetime = Random.Range( MinMax_Lifetime.x, MinMax_Lifetime.y );
		// A lifetime of zero or less, for example when MinMax_Lifetime is left at (0,0), falls
		// back to 20 seconds, so the object is still destroyed.
		if ( fRandomLifetime > 0 )
		{
            Destroy(this.gameObject, fRandomLifetime);
		}
		else
		{
            Destroy(this.gameObject, 20.0f);
        }
	}

	public void AddOnHitOtherObjectFunction(System.Action<GameObject> func)
	{
		listOnHitObject.Add (func);
	}

	public void AddOnDestroyFunction(System.Action func)
	{
		listOnDestroy.Add (func);
	}

	// Update is called once per frame
	public virtual void Update ()
	{
		if ( bLetSomeoneElseMoveMe == false )
		{
			UpdateMovement();
			UpdateRotation();
		}

		UpdateSize();

		if ( DontDestroyOnHit == true )
		{
			fDeliverPayloadTick -= Time.deltaTime;
		}
	}

	public virtual void UpdateSize()
	{
		// resize
		if ( SizeDeltaOverTime != 0 )
		{
			Vector3 v = transform.localScale;
			// Growth is proportional to the current size, so it compounds: with 0.5 at 1/60 s
			// frames, x grows about 0.83% per frame. Negative values shrink the object. Z is never
			// changed.
			v.x += v.x * SizeDeltaOverTime * Time.deltaTime;
			v.y += v.y * SizeDeltaOverTime * Time.deltaTime;
			transform.localScale = v;
		}
	}

	public virtual void UpdateRotation()
	{
		// rotate to face direction of velocity vector
		if ( bAlwaysRotateUp == true )
		{
			transform.right = Vector3.Cross( Vector3.up, new Vector3(0, 0, 1) );
		}
		else
		{
			// Crossing with +Z turns the direction a quarter turn, so the object's up axis ends up
			// along vDirection. Direction (1,0,0) gives right = (0,-1,0), which leaves up =
			// (1,0,0).
			transform.right = Vector3.Cross( vDirection, new Vector3(0, 0, 1) );
		}
	}

	public virtual void UpdateMovement()
	{
		// move in the direction of the velocity vector
		Vector3 v = transform.position;
		// vDirection isn't normalized here, so its length also scales the speed.
		v += vDirection * fSpeed * Time.deltaTime;
		transform.position = v;
	}

	public virtual void Launch( Vector3 worldPosition, bool bSilent )
	{
		vWorldPosition = worldPosition;

		if (clip_launchClip != null &&
            audioSource != null &&
            bSilent == false)
		{
			TM_AudioManager.PlayClip(clip_launchClip, audioSource);
		}
	}

	public virtual void OnTriggerEnter2D( Collider2D hitObject )
	{
		bool bAllowDestroy = OnHitObject( hitObject.gameObject );
		DoImpact( transform.position );
		
		// mark our payload as spent
		if ( bLetSomeoneElseMoveMe == false )
		{
			// Only self-moved projectiles are marked spent; externally moved ones keep hitting
			// through OnTriggerStay2D.
			bPayloadSpent = true;
		}
		
		// destroy ourselves, but only if we're a projectile and not a dispenser of effects
		if ( DontDestroyOnHit == false &&
            bAllowDestroy == true)
		{
			// Destruction then runs OnDestroy, which calls the destroy callbacks.
			Destroy( this.gameObject );
		}
	}
	protected virtual bool OnHitObject( GameObject hitObject )
	{
		bool bAllowDestroy = true;
		TM_CombatComponent comp = hitObject.GetComponent<TM_CombatComponent> ();
		if (comp != null ) {
			if (comp.OnHitByProjectile (this) == false) {
				bAllowDestroy = false;
			}
		}

		// Hit callbacks run even when destruction was vetoed.
		for (int i = 0; i < listOnHitObject.Count; ++i) {
			listOnHitObject [i] (hitObject);
		}

		if (bAllowDestroy)
		{
			// The impact sound plays only when nothing vetoed the hit.
			TM_AudioManager.PlayClip(clip_impactClip);
		}

		return bAllowDestroy;
	}

	public void OnDestroy()
	{
		for (int i = 0; i < listOnDestroy.Count; ++i) {
			System.Action func = listOnDestroy [i];
			func ();
		}

		TM_AudioManager.PlayClip(clip_onDestroy);
	}

	public virtual void OnTriggerStay2D( Collider2D hitObject )
	{
		// dont get hit if the payload's already spentt
		if ( bPayloadSpent == true )
		{
			return;
		}
		// our tick hasn't counted down to ready yet, bail
		if ( fDeliverPayloadTick > 0 )
		{
			// Without DontDestroyOnHit the tick never counts down, so after one stay hit with a
			// positive DamageEveryThisOften, no further stay hits follow.
			return;
		}
		// reset the tick value
		fDeliverPayloadTick = DamageEveryThisOften;

		// do our thing
		OnHitObject( hitObject.gameObject );
		// Stay hits ignore the veto result and never destroy the projectile.
		DoImpact( transform.position );

	}

	protected void DoImpact( Vector3 pos )
	{
		if ( Prefab_Impact != null )
		{
			GameObject goImpact = Instantiate( Prefab_Impact );
			goImpact.transform.position = pos;
			// The impact object removes itself after 3 seconds.
			Destroy( goImpact, 3 );
		}
	}
}

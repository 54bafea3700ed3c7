/*
 * Keeps callbacks that decide what happens when a projectile hits this object, and runs them on
 * each hit so any one of them can stop the projectile from being destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_CombatComponent : MonoBehaviour
{
	/// <summary>
	/// Created in Awake, so AddOnHitFunction only works after Awake has run; the same delegate is
	/// never added twice.
	/// </summary>
	private List<System.Func<TM_Projectile, bool>>	listOnHitByProjectile;

	private void Awake()
	{
		listOnHitByProjectile = new List<System.Func<TM_Projectile, bool>>();
	}

	public void AddOnHitFunction(System.Func<TM_Projectile, bool> func)
	{
		if (!listOnHitByProjectile.Contains (func)) {
			listOnHitByProjectile.Add (func);
		}
	}

	public bool OnHitByProjectile(TM_Projectile proj)
	{
		bool bAllowDestroy = true;

		// Every callback runs even after one has returned false, and a single false makes the
		// whole result false.
		for (int i = 0; i < listOnHitByProjectile.Count; ++i) {
			System.Func<TM_Projectile, bool> func = listOnHitByProjectile [i];
			if (func (proj) == false) {
				bAllowDestroy = false;
			}
		}

		return bAllowDestroy;
	}
}

/*
 * Serializable equipable item pairing a projectile type and prefab, with Projectile as its equip
 * type.
 */
using UnityEngine;

[System.Serializable]
public class ProjectileItem : EquipableItem {
	
	public ProjectileType projectileType;	
	public GameObject projectilePrefab;
	
	public override StoreManager.EquipType equipType() { 
		return StoreManager.EquipType.Projectile;
	}
		
}

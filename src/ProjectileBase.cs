/*
 * Component that tags a projectile object with its ProjectileType.
 */
using UnityEngine;

public class ProjectileBase : MonoBehaviour {

	public ProjectileType projectileType;

}

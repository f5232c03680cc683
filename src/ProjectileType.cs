/// <summary>
/// The throwable things, named as their prefabs under Resources/Projectiles/ and their store items;
/// the names are also saved in prefs. IceCube is first, so an unset projectile is the default one.
/// </summary>
public enum ProjectileType {
	IceCube,
	Armyman,
	BottleCap,
	BouncyBall,
	CheesePuff,
	Creamer,
	Goldfish,
	GolfBall,
	GolfTee,
	Loonie,
	MarshmallowChick,
	MiniDonut,
	MiniSoccerBall,
	Nut,
	Peanut,
	Quarter,
	SeaShell,
	Strawberry,
	Sushi
}

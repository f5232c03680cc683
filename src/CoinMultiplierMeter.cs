/*
 * Shows progress between two cube levels by sliding the helix along local z. The base position is
 * measured from the mask and kept in a static, so every instance shares it.
 */
using UnityEngine;

public class CoinMultiplierMeter : MonoBehaviour 
{
    public static CoinMultiplierMeter instance;

    public GameObject helix;
	public GameObject mask;

	public Color color1;
	public Color color2;
	public Color color3;
	public Color color4;
	public Color color5;

	private float percent = .02f;
	
	static private float helixBaseZ = 0.18f;//GameObject from mask
	static private float helixFullLengthZ = -0.36f;
	
	void Awake()
	{
		instance = this;
		
		if (mask) {
			// Example: a mask at z 0 gives 0 + 0.18 + 0.03 = 0.21.
			helixBaseZ = mask.transform.localPosition.z - helixFullLengthZ / 2 + 0.03f;
		}
	}
	
	void Start () 
	{
	}
	
	public void UpdateCubeCount(int cubes, int nextCubeLevel, int lastCubeLevel)
	{
		// Example: 15 cubes between levels 10 and 20 gives 0.5, so z = 0.21 + 0.5 * -0.36 = 0.03.
		// The result is then clamped to the range 0.01 to 0.99.
		percent = ((float)cubes - (float)lastCubeLevel) / ((float)nextCubeLevel - (float)lastCubeLevel);

		if (percent >= 0.99f)
			percent = 0.99f;
		
		if (percent <= 0.01f)
			percent = 0.01f;
		
		if(helix != null)
		{
        	Vector3 pos = helix.transform.localPosition;
        	pos.z = helixBaseZ + percent * helixFullLengthZ;
        	helix.transform.localPosition = pos;
		}
	}
}

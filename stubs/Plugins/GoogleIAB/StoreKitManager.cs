// Stand-in for the Prime31 iOS StoreKit plug-in's StoreKitManager: the game only makes sure one exists
// (MainMenuHandler.CheckIOSStuff). No store answers come from it.
using UnityEngine;

public class StoreKitManager : MonoBehaviour
{
	static StoreKitManager instance;

	public static StoreKitManager GetInstance { get { return instance; } }

	void Awake()
	{
		instance = this;
	}
}

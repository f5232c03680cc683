// Stand-in for Unity's LayerMask: the project's layer names as the game uses them.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "HudPopup", "StorePopup", "TrophyPopup", "CollectionPopup", "MainMenuHud", "MoneyPopup" };
		// Nothing reads a mask's bits back: an int becomes a blank mask.
		public static implicit operator LayerMask(int i) { return new LayerMask(); }
		public static int NameToLayer(string layerName) { for (int i = 0; i < names.Length; i++) if (names[i].Length > 0 && names[i] == layerName) return i; return -1; }
	}
}

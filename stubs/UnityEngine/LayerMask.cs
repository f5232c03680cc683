// Stand-in for Unity's LayerMask: the project's layer names as the game uses them.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "HudPopup", "StorePopup", "TrophyPopup", "CollectionPopup", "MainMenuHud", "MoneyPopup" };
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }
		public static int NameToLayer(string layerName) { for (int i = 0; i < names.Length; i++) if (names[i].Length > 0 && names[i] == layerName) return i; return -1; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}

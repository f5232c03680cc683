/*
 * Text-only store preview that fills optional SpriteText labels with an item's name, buff
 * percentages and equipped state. ItemSelected writes these labels and Clear resets them, and any
 * label left unassigned is skipped.
 */
using UnityEngine;

public class SamplePreview : Preview {
	
	public SpriteText nameText;
	public SpriteText isEquippedText;
	public SpriteText coinBuffText;
	public SpriteText trophyBuffText;
	public SpriteText dollarBuffText;
	
	void Start () {		
	}
	
	public override void ItemSelected(StoreItem item) {
		if (nameText) {
			nameText.Text = "Selected: " + item.name;
		}
		
		// Items that are not EquipableItem take the else branch and show N/A for every buff.
		if (item is EquipableItem) {
			EquipableItem equipableItem = (EquipableItem)item;
			
			if (coinBuffText) {
				// Fractions are shown as percentages: for example, 0.25 is shown as +25%, and zero
				// still shows +0%.
				coinBuffText.Text = "+" + (equipableItem.coinMultiplier * 100f) + "%";
			}
			
			if (trophyBuffText) {
				trophyBuffText.Text = "+" + (equipableItem.chanceForTrophy * 100f) + "%";
			}
			
			if (dollarBuffText) {
				dollarBuffText.Text = "+" + (equipableItem.chanceForDollar * 100f) + "%";
			}
			
			// storeManager must be assigned, because it is called here without a null check.
			if (storeManager.isEquipped(item)) {
				if (isEquippedText) {
					isEquippedText.Text = "Equipped: " + item.name;
				}
			}
		}
		else {
			if (coinBuffText) {
				coinBuffText.Text = "N/A";
			}
			
			if (trophyBuffText) {
				trophyBuffText.Text = "N/A";
			}
			
			if (dollarBuffText) {
				dollarBuffText.Text = "N/A";
			}
			
			if (!storeManager.isEquipped(item)) {
				if (isEquippedText) {
					isEquippedText.Text = string.Empty;
				}
			}			
		}
	}
	
	public override void DestroyPreview() { }
	
	/// <summary>
	/// Puts every label back to its empty state, with the buffs set to N/A and the name and
	/// equipped text set to empty.
	/// </summary>
	public override void Clear() {
		if (coinBuffText) {
			coinBuffText.Text = "N/A";
		}
		
		if (trophyBuffText) {
			trophyBuffText.Text = "N/A";
		}
		
		if (dollarBuffText) {
			dollarBuffText.Text = "N/A";
		}
		
		if (isEquippedText) {
			isEquippedText.Text = string.Empty;
		}
		
		if (nameText) {
			nameText.Text = string.Empty;
		}
	}
}

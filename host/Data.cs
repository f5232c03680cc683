// Unity's part: the store items, the drops and the collections are data shipped with the game
// (src/Resources/Data/*.csv); here they become the prefabs and assets the game loads from
// Resources. Also the trophy room popup, which shows the collections.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Data
{
	// Rows of a CSV data file, each as column name -> value.
	static List<Dictionary<string, string>> Rows(string path)
	{
		List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
		TextAsset text = (TextAsset)Resources.Load(path, typeof(TextAsset));
		string[] lines = text.text.Replace("\r", "").Split('\n');
		string[] head = lines[0].Split(',');
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0)
				continue;
			string[] cells = lines[i].Split(',');
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int c = 0; c < head.Length; c++)
				row[head[c].Trim()] = c < cells.Length ? cells[c].Trim() : "";
			rows.Add(row);
		}
		return rows;
	}

	static float F(Dictionary<string, string> row, string key)
	{
		string v;
		return row.TryGetValue(key, out v) && v.Length > 0 ? float.Parse(v, CultureInfo.InvariantCulture) : 0f;
	}

	static int I(Dictionary<string, string> row, string key)
	{
		return (int)F(row, key);
	}

	static readonly Dictionary<string, UnlockItem> Unlocks = new Dictionary<string, UnlockItem>();

	public static void Register()
	{
		Unlocks.Clear();
		Collections();
		StoreItems();
		Drops();
	}

	// ---------------------------------------------------------------------------------------------

	static void StoreItems()
	{
		foreach (Dictionary<string, string> row in Rows("Data/StoreItems"))
		{
			StoreManager.CategoryType category = (StoreManager.CategoryType)Enum.Parse(typeof(StoreManager.CategoryType), row["category"]);
			string name = row["name"];
			GameObject go = Make.Prefab(name, "StoreItems/" + category + "/" + name);
			StoreItem item;
			switch (category)
			{
			case StoreManager.CategoryType.Outfits:
			case StoreManager.CategoryType.OutfitsFemale:
				OutfitItem outfit = go.AddComponent<OutfitItem>();
				outfit.modelToUse = category == StoreManager.CategoryType.Outfits ? Outfit.CharacterModel.MalePlumber : Outfit.CharacterModel.FemalePlumber;
				outfit.outfitTexture = Art(name);
				item = outfit;
				// The older store's button for a plumber's outfit; the "Top Model" achievement counts them.
				if (category == StoreManager.CategoryType.Outfits)
					Make.Prefab(name, "StoreButtons/Outfits/" + name).AddComponent<StoreItemButton>();
				break;
			case StoreManager.CategoryType.Tattoos:
				TattooItem tattoo = go.AddComponent<TattooItem>();
				tattoo.tattooTexture = Art(name);
				tattoo.femaleTattooTexture = Art(name + "Female");
				item = tattoo;
				break;
			case StoreManager.CategoryType.Projectiles:
				ProjectileItem projectile = go.AddComponent<ProjectileItem>();
				projectile.projectileType = (ProjectileType)Enum.Parse(typeof(ProjectileType), name);
				projectile.projectilePrefab = (GameObject)Resources.Load("Projectiles/" + name, typeof(GameObject));
				item = projectile;
				break;
			case StoreManager.CategoryType.Powerups:
				PowerupItem bombs = go.AddComponent<PowerupItem>();
				bombs.numberOfBombs = I(row, "amount");
				item = bombs;
				break;
			default:
				CurrencyItem bucks = go.AddComponent<CurrencyItem>();
				bucks.currencyAmount = I(row, "amount");
				bucks.productId = row["product"];
				item = bucks;
				break;
			}
			item.name = name;
			item.categoryType = category;
			item.displayOrder = I(row, "order");
			item.regularPrice = I(row, "price");
			item.isDefault = row["default"] == "1";
			// Consumables are ticked so in their prefabs.
			item.isConsumable = item is ConsumableItem;
			item.buttonIcon = Art(name + "Icon");
			EquipableItem eq = item as EquipableItem;
			if (eq != null)
			{
				eq.coinMultiplier = F(row, "coin");
				eq.chanceForDollar = F(row, "dollar");
				eq.chanceForTrophy = F(row, "trophy");
			}
			UnlockItem unlock;
			if (Unlocks.TryGetValue(name, out unlock))
				item.unlockItem = unlock.gameObject;
		}
	}

	static Texture2D Art(string name)
	{
		return (Texture2D)Resources.Load("Textures/Store/" + name, typeof(Texture2D));
	}

	// ---------------------------------------------------------------------------------------------
	// What a mystery box can hold besides collection trophies: the buck, coin pouches, power-ups.

	static void Drops()
	{
		foreach (Dictionary<string, string> row in Rows("Data/Drops"))
		{
			Trophy t = Trophy(row["name"], "Drops/" + row["name"]);
			t.dollarValue = I(row, "dollarValue");
			t.coinPouchBubbles = I(row, "coinPouchBubbles");
			if (t.coinPouchBubbles > 0)
				t.coinPouchDisplayedCoinCount = I(row, "coinPouchCoins");
			t.dropProbability = F(row, "dropProbability");
			if (row["type"].Length == 0)
				continue;
			PowerUp p = t.gameObject.AddComponent<PowerUp>();
			p.type = (PowerUp.PowerUpType)Enum.Parse(typeof(PowerUp.PowerUpType), row["type"]);
			p.boost = F(row, "boost");
			p.duration = F(row, "duration");
			p.bombCount = I(row, "bombs");
			p.coinMultiplierBoost = I(row, "multiplierBoost");
			p.ignoreCurrentPowerup = row["ignoreCurrent"] == "1";
			p.gameObject.AddComponent<AudioSource>();
		}
	}

	// A trophy as the game shows it: a renderer and a collider a tap picks (not in the way of throws).
	static Trophy Trophy(string name, string path)
	{
		GameObject go = Make.Prefab(name, path);
		Make.Renderer(go);
		Make.Box(go, new Vector3(1f, 1f, 0.5f), default(Vector3), true);
		Trophy t = go.AddComponent<Trophy>();
		t.trophyName = name;
		t.trophyPath = path;
		return t;
	}

	// ---------------------------------------------------------------------------------------------
	// Collections: their trophies and the store item that completing one unlocks (its unlock can be
	// bought early from the trophy room with the last trophy's lock button).

	static void Collections()
	{
		foreach (Dictionary<string, string> row in Rows("Data/Collections"))
		{
			CollectionData c = ScriptableObject.CreateInstance<CollectionData>();
			c.name = row["collection"];
			c.collectionName = row["collection"];
			c.collectionPath = "Collections/" + c.collectionName;
			c.trophies = new List<Trophy>();
			foreach (string trophy in row["trophies"].Split(';'))
				c.trophies.Add(Trophy(trophy, "Collections/Trophies/" + trophy));
			c.nameToLookup = new List<string>();
			c.lookupValue = new List<float>();
			string reward = row["unlocks"];
			c.unlockableItemNames = new List<string> { reward };
			UnlockItem u = Make.Prefab(reward + "Unlock").AddComponent<UnlockItem>();
			Make.Add<UIButton>(u.gameObject);
			u.unlockItemName = reward;
			u.belongsToCollection = c;
			u.belongsToTrophy = c.trophies[c.trophies.Count - 1];
			u.belongsToTrophy.thisTrophyUnlocks = u;
			Make.Fill(u);
			c.unlockableItem = u;
			Unlocks[reward] = u;
			EngineHost.RegisterResource(c.collectionPath, c);
		}
	}
}

// The trophy room's popup: a scroll list of collection walls, each with shelves of trophy spots.
static class TrophyRoom
{
	public static void Popup()
	{
		GameObject go = Make.Prefab("TrophyPopup", "Popups/TrophyPopup");
		go.transform.position = new Vector3(0, 500f, 0);
		go.AddComponent<Camera>().orthographic = true;
		TrophyPopup popup = go.AddComponent<TrophyPopup>();
		popup.loadLevelOnCancel = true;
		// One wall a page: the list shows a page's width (wider than the popup's camera sees).
		Make.Obj("Walls", go).AddComponent<UIScrollList>().viewableArea = new Vector2(10f, 8f);

		GameObject wall = Make.Prefab("CollectionWall");
		wall.AddComponent<UIListItemContainer>();
		CollectionWall cw = wall.AddComponent<CollectionWall>();
		for (int s = 0; s < 2; s++)
		{
			TrophyShelf shelf = Make.Obj("Shelf" + s, wall, 0, 1f - 2f * s).AddComponent<TrophyShelf>();
			shelf.currentSpots = new List<TrophyShelf.SpotInfo>();
			for (int i = 0; i < 3; i++)
			{
				TrophyShelf.SpotInfo spot = new TrophyShelf.SpotInfo();
				spot.trans = Make.Obj("Spot" + i, shelf.gameObject, i - 1f, 0).transform;
				shelf.currentSpots.Add(spot);
			}
		}
		Make.Fill(cw, "collectionData");
		popup.collectionBackgroundPrefab = wall.GetComponent<UIListItemContainer>();

		SpriteText count = Make.Prefab("TrophyCount").AddComponent<SpriteText>();
		Make.Child<SimpleSprite>(count.gameObject, "frame");
		popup.trophyCountPrefab = count;
		popup.newTrophyIcon = Make.Prefab("NewTrophyIcon");
		Make.Renderer(popup.newTrophyIcon);
		popup.activeDot = Make.Obj("activeDot", go, 0, -4f);
		Make.Renderer(popup.activeDot);
		Make.Fill(popup, "unlocked", "locked");
	}
}

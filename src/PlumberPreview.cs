/*
 * Builds and updates the 3D character preview in the store UI from whichever store item is
 * selected. ItemSelected is the entry point: it fills the buff labels, toggles the buy button and
 * routes outfits, projectiles and tattoos to their own switch methods. Outfits go through
 * SwitchPreviewOutfit, which reuses or spawns the character via InitCharacter and then replaces
 * hair, shoes, hip items, accessories and tattoo in a fixed order. Spawned parts are tracked on
 * the character or in this class so each switch can destroy the previous one first. Update
 * raycasts touches against the preview camera to react to taps on the previewed projectile.
 */
using UnityEngine;

public class PlumberPreview : Preview {

	
	public SpriteText nameText;
	public SpriteText isEquippedText;
	public SpriteText coinBuffText;
	public SpriteText trophyBuffText;
	public SpriteText dollarBuffText;
	public ItemButton currentButton;
	
	/// <summary>
	/// The one live preview character, replaced by InitCharacter only when the selected outfit
	/// needs a different model.
	/// </summary>
	StorePlumber character;

	Transform storeCharacterTransform;
	GameObject currentProjectilePreview = null;
	public Transform projectileSpawnPoint;

	/// <summary>
	/// Per-character material instances cached by initCharacterMaterials; they must be refreshed
	/// whenever a new character is spawned, because texture swaps write to them directly.
	/// </summary>
	Material storeCharacterOutfitMaterial;
	Material storeCharacterTattooMaterial;

	public Renderer headGeo;
	public Renderer shirtGeo;
	public Renderer pantsGeo;
	public Renderer tattooGeo;

	Texture2D currentTattoo; //so we dont have to pass this around alot

	/// <summary>
	/// Set once by DestroyPreview and never reset, so every later ItemSelected call on this
	/// instance returns immediately.
	/// </summary>
	bool isDestroying = false;
	GameData gameData;
	
	public GameObject modelSpawnPoint;
	public CategoryButton projectileCategoryButton;

	public Camera previewRenderCamera;
	public UIButton buyMeButton;

	/// <summary>
	/// Counts frames since the last handled tap; Update uses it to ignore taps that come within
	/// about 30 frames of the previous one.
	/// </summary>
	private int framesSinceLastClick = 0;
	
	/// <summary>
	/// Any string other than the FemalePlumber enum name, including null or an empty string, maps
	/// to MalePlumber.
	/// </summary>
	public static Outfit.CharacterModel ModelForString(string s) {
		if (s == Outfit.CharacterModel.FemalePlumber.ToString()) {
			return Outfit.CharacterModel.FemalePlumber;
		} else {
			return Outfit.CharacterModel.MalePlumber;
		}
	}

	void Start() {
		gameData = GameData.GetInstance;
	}

	/// <summary>
	/// Loads the GameData singleton lazily, so methods called before Start has run still get a
	/// value.
	/// </summary>
	GameData getGameData() {
		if (gameData == null) {
			gameData = GameData.GetInstance;
		}
		return gameData;
	}

	/// <summary>
	/// Tears down everything this preview spawned and sets the flag that blocks later selections
	/// from spawning it again.
	/// </summary>
	public override void DestroyPreview() {
		isDestroying = true;
		if (character) {
			Destroy(character.gameObject);
			if (character.currentHair) {
				Destroy(character.currentHair);
			}
		}
		if (currentProjectilePreview) {
			Destroy(currentProjectilePreview);
		}
	}
	
	
	/// <summary>
	/// Routes one store selection to the label, button and model updates; an item can hit more than
	/// one of the type checks below, since they are separate ifs.
	/// </summary>
	public override void ItemSelected(StoreItem item) {
		if (isDestroying) {
			return;
		}
		// Kept so BuyMeClicked can forward the buy action to the button of the most recently
		// selected item.
		currentButton = item.myButton;
		
		// logic for displaying buffs, etc
		// for equipable items
		if (item is EquipableItem && currentCategory && currentCategory.categoryType == item.categoryType) {
			// Buff labels are filled only when the item is equipable and belongs to the category
			// currently shown; otherwise they keep their earlier text.
			EquipableItem eqItem = item as EquipableItem;
			if (coinBuffText) {
				// Fractions become percentages, e.g. a coinMultiplier of 0.25 gives 0.25*100 = 25
				// and the label "+25%".
				coinBuffText.Text = "+" + eqItem.coinMultiplier*100 + "%";
			}
			if (trophyBuffText) {
				trophyBuffText.Text = "+" + eqItem.chanceForTrophy*100 + "%";
			}
			if (dollarBuffText) {
				dollarBuffText.Text = "+" + eqItem.chanceForDollar*100 + "%";
			}

			if (storeManager.isEquipped(item)) {
				if (isEquippedText) {
					isEquippedText.Text = "Equipped: " + item.name;
				}
			}
		}
		
		// for consumable items
		else if (item is ConsumableItem) {
			if (coinBuffText) {
				coinBuffText.Text = "N/A";
			}
			if (trophyBuffText) {
				trophyBuffText.Text = "N/A";
			}
			if (dollarBuffText) {
				dollarBuffText.Text = "N/A";
			}
		}
		

		// display outfit correctly on character
		if (item is OutfitItem) {
			// The outfit is applied before the buy button state is decided, so the model updates
			// even for items that cannot be bought.
			SwitchPreviewOutfit(((OutfitItem) item).GetOutfit ());
			// The buy button is hidden for an outfit that is already purchased, is a default, or
			// costs zero or less; e.g. a price of 0 hides it.
			if (storeManager.isPurchased(item) || item.isDefault || item.GetCurrentPrice(storeManager) <= 0) {
				buyMeButton.gameObject.SetActiveRecursively(false);
			} else {
				buyMeButton.gameObject.SetActiveRecursively(true);
			}
			
		}

		// Runs on every selection, so the handler is removed first to keep it added once.
		buyMeButton.RemoveInputDelegate(BuyMeClicked);
		buyMeButton.AddInputDelegate(BuyMeClicked);
		
		if (item is ProjectileItem) {
			PreviewProjectile((ProjectileItem) item);
		}


		if (item is TattooItem) {
			TattooItem t = item as TattooItem;
			
			// The female model uses a separate tattoo texture when one is set and falls back to
			// the shared texture when it is null.
			if (getGameData().currentModel == Outfit.CharacterModel.FemalePlumber) {
				if (t.femaleTattooTexture != null) {
					SwitchTattoo(t.femaleTattooTexture);
				} else {
					SwitchTattoo(t.tattooTexture);
				}
			} else {
				SwitchTattoo(t.tattooTexture);
			}
		}
	}

	/// <summary>
	/// Reacts only to the configured pressed event type, so other pointer events from the buy
	/// button are ignored.
	/// </summary>
	void BuyMeClicked(ref POINTER_INFO pointer) {
		if (pointer.evt == GameValues.buttonPressedType) {
			if (currentButton) {
				currentButton.HandleBuyClick();
			}
		}
	}
	
	
	/// <summary>
	/// Resets the text labels to their empty state; the character model and projectile preview are
	/// left as they are.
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
	
		
	// takes into account already created preview
	public StorePlumber InitCharacter(Outfit outfit) {
		// A character is kept only while its model matches the outfit's; a different model
		// destroys the old character and its hair before a new one is loaded.
		Outfit.CharacterModel newCharModel = outfit.useCharacterModel;
		if (character != null && character.characterModel != newCharModel) {
			// kill current character, we need different model
			if (character.currentHair) {
				Destroy (character.currentHair);
			}
			Destroy (character.gameObject);
		}
		
		// return current character
		if (character != null && character.characterModel == newCharModel) {
			return character;
		}
		
		// Loads every StorePlumber prefab under this resource path and spawns the first one whose
		// model matches; if none matches the method returns null.
		Object[] storeCharacterPrefabs = Resources.LoadAll("GameCharacters/Store", typeof(StorePlumber));
		foreach (StorePlumber preFabPlumber in storeCharacterPrefabs) {
			if (preFabPlumber.characterModel == newCharModel)  {
				StorePlumber instantiatedChar = Object.Instantiate(preFabPlumber) as StorePlumber;
				// Each prefab carries its own x, y and z offsets, added to the spawn point so
				// different models sit in the same spot.
				instantiatedChar.transform.position = new Vector3(
					modelSpawnPoint.transform.position.x+preFabPlumber.xOffset,
					modelSpawnPoint.transform.position.y+preFabPlumber.yOffset,
					modelSpawnPoint.transform.position.z+preFabPlumber.zOffset
				);
				character = instantiatedChar;
				// Must run right after the new character is assigned, since the cached transform
				// and materials point at the old one until then.
				initCharacterMaterials();
				return instantiatedChar;
			}
		}
		return null;
	}
	
	void initCharacterMaterials() {
		storeCharacterTransform = character.transform;
		// Reading Renderer.material gives this instance its own material copy, so texture changes
		// here affect only the preview character.
		storeCharacterOutfitMaterial = character.outfitGeo.material;
		storeCharacterTattooMaterial = character.buttTattooGeo.material;
	}
	
	// switches from one outfit to another in the preview, should include all necessary code to make it a different color / texture /
	// animation
	public void SwitchPreviewOutfit(Outfit outfit) {
		InitCharacter(outfit);
		// The character is turned to a fixed 180 degree yaw before parts are attached, because
		// hair and bone items copy the character's rotation when they spawn.
		character.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
		PlumberBones bones = character.GetComponent<PlumberBones>();
		if (bones.hairJoint != null) {
			if (outfit.hideHair) {
				bones.hairJoint.localScale = Vector3.zero;
			} else {
				bones.hairJoint.localScale = Vector3.one;
			}
		}
		
		// Order matters: body texture, accessory, hair, shoes, hip items and bone accessories are
		// rebuilt before the tattoo is re-applied.
		SwitchOutfit(outfit.outfitTexture);
		SwitchAccessory(outfit.plumberAccessory, outfit.outfitTexture);
		SwitchHair(outfit);
		SwitchShoes (outfit);
		SwitchHipItems (outfit);
		SwitchNonAnimAccessoryItems(outfit);
		// Re-applies the last tattoo, since a newly spawned character starts with a fresh tattoo
		// material that lacks it.
		SwitchTattoo(currentTattoo);
		
		// Final display angle; attached parts are already parented, so they turn along with the
		// character.
		character.gameObject.transform.rotation = Quaternion.Euler(new Vector3(12, 164, 0));
	}
	
	
	void SwitchOutfit(Texture2D textureToApply) {
		if (textureToApply != null) {
			storeCharacterOutfitMaterial.mainTexture = textureToApply;
		}
	}
	
	/// <summary>
	/// Applies a tattoo texture or, for null, the blank tattoo from GameData; it logs and does
	/// nothing when the tattoo material has not been set up by InitCharacter yet.
	/// </summary>
	public void SwitchTattoo(Texture2D tattooTexture) {
		if (getGameData() == null || storeCharacterTattooMaterial == null) {
			// store character not inited yet
			Debug.LogError ("store character tattoo material is null?!");
			return;
		}
		// The chosen texture is remembered so SwitchPreviewOutfit can restore it after a model
		// change.
		if (tattooTexture != null) {
			storeCharacterTattooMaterial.mainTexture = tattooTexture;
			currentTattoo = tattooTexture;
		} else if (getGameData()) {
			// hide tattoos
			storeCharacterTattooMaterial.mainTexture = getGameData().blankTattoo;
			// tattooTexture is null here, so this clears the remembered tattoo and a later outfit
			// switch keeps it hidden.
			currentTattoo = tattooTexture;
		}
	}

	void SwitchAccessory(AccessoryHelper accessory, Texture2D textureToApply) {
		// destroy
		if (character.currentAccessory) {
			// The previous accessory is always removed, so an outfit without one leaves the
			// character bare.
			Destroy(character.currentAccessory);
		}
		
		if (accessory) {
			// Spawns the accessory's sitting variant; it plays the storeLoop clip when the prefab
			// has one and otherwise has animation turned off so it stays still.
			GameObject instantiatedAccessory = Object.Instantiate(accessory.sittingAccessory) as GameObject;
			character.currentAccessory = instantiatedAccessory;
			if (instantiatedAccessory.animation["storeLoop"]) {
				instantiatedAccessory.animation.CrossFade("storeLoop");
			} else {
				instantiatedAccessory.animation.enabled = false;
			}
			Accessory accScript = accessory.sittingAccessory.GetComponent<Accessory>();
			if (accScript == null) {
				Debug.LogError("No accessory script: " + textureToApply.name);
			}
			if (accScript.accessoryMesh == null) {
				Debug.LogError("No accessory mesh: " + textureToApply.name);
			}
			// The texture is set on the prefab's shared material, so every object using that
			// material, including the spawned copy, shows it.
			accScript.accessoryMesh.renderer.sharedMaterial.mainTexture = textureToApply;
			Transform trans = instantiatedAccessory.transform;
			// Parented first and then placed at a small local z offset with zero rotation, so it
			// follows the character's transform.
			trans.parent = storeCharacterTransform;
			trans.localPosition = new Vector3(0, 0, .2f);
			trans.localRotation = Quaternion.Euler(Vector3.zero);
			
			if (character.characterModel == Outfit.CharacterModel.FemalePlumber) {
				trans.localScale = Vector3.one;
			} else {
				trans.localScale = new Vector3(1f,1f,1f);
			}
			
			// Moves the accessory onto the StorePopup layer so the preview camera renders it.
			SetLayerRecursively(character.currentAccessory, LayerMask.NameToLayer("StorePopup"));
			
		}
	}
	
	/// <summary>
	/// Replaces the hair object and returns the new one, or null when the outfit has no hair
	/// prefab.
	/// </summary>
	GameObject SwitchHair(Outfit outfit) {
		// destroy
		if (character.currentHair) {
			Destroy (character.currentHair);
		}
		if (outfit.hairPrefab) {
			character.currentHair = Object.Instantiate(outfit.hairPrefab) as GameObject;
			
			// position correctly
			character.currentHair.transform.localRotation = character.transform.localRotation;
			character.currentHair.transform.position = character.transform.position;
			character.currentHair.transform.localPosition += new Vector3(-0.05f, 0, 0);
			character.currentHair.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			
			Renderer[] hairRenderers = character.currentHair.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in hairRenderers) {
				foreach (Material m in r.materials) {
					// Materials are matched by lowercase name, so a material named "Hair_Main"
					// gets the hair texture and one containing "hat" gets the hat texture.
					if (m.name.ToLower().Contains("hair")) {
						m.mainTexture = outfit.hairTexture;
					}
					if (m.name.ToLower().Contains("hat") && getGameData().playerSavedOutfit.hatTexture) {
						m.mainTexture = outfit.hatTexture;
					}
				}
			}
			
			// doing above because some hairs are made up of multiple renderers and materials
			foreach (Renderer r in character.currentHair.GetComponentsInChildren<Renderer>()) {
				// Moves every hair renderer to layer 12.
				r.gameObject.layer = 12;
			}
				
			// Parented after placement, so the world pose set above is kept and the hair then
			// moves with the character.
			character.currentHair.transform.parent = character.transform;
			return character.currentHair;
		} else {
			return null;
		}
	}
	
	void SwitchShoes(Outfit outfit) {
		// Replaces both shoes through SwitchObject, attaching them to the foot bones and texturing
		// materials whose names contain "shoe".
		PlumberBones bones = character.GetComponent<PlumberBones>();
		if (bones && character && getGameData() != null) {
			character.currentShoeL = SwitchObject(character.currentShoeL, outfit.shoeLPrefab, outfit.shoeTextureL,
			                                      GameValues.savedShoeLTexName, GameValues.savedShoeLPrefabName, gameData.playerSavedOutfit.shoeLPrefab, gameData.playerSavedOutfit.shoeTextureL,
			                                      bones.leftShoeBone, "shoe", 0f, 0f, 0f);

			character.currentShoeR = SwitchObject(character.currentShoeR, outfit.shoeRPrefab, outfit.shoeTextureR,
			                                      GameValues.savedShoeRTexName, GameValues.savedShoeRPrefabName, gameData.playerSavedOutfit.shoeRPrefab, gameData.playerSavedOutfit.shoeTextureR,
			                                      bones.rightShoeBone, "shoe", 0f, 0f, 0f);
			// When no shoe was spawned, the outfit's own prefab field is cleared; this changes the
			// passed-in Outfit object, not just the preview.
			if (character.currentShoeL == null) {
				//need to set shoeprefab to null
				outfit.shoeLPrefab = null;
			} else {
				SetLayerRecursively(character.currentShoeL, character.gameObject.layer);
			}

			if (character.currentShoeR == null) {
				outfit.shoeRPrefab = null;
			} else {
				SetLayerRecursively(character.currentShoeR, character.gameObject.layer);
			}
		}
	}
	
	/// <summary>
	/// Replaces the left and right hip items the same way as shoes, texturing materials named with
	/// "baton" on the left and "gun" on the right.
	/// </summary>
	void SwitchHipItems(Outfit outfit) {
		PlumberBones bones = character.GetComponent<PlumberBones>();
		if (bones && character && getGameData() != null) {

			float xOffset = 0f;
			float yOffset = 0f;
			float zOffset = 0f;
			// Store offsets come from the prefab's HipAccessoryInfo when present and default to
			// zero otherwise; they are reset before the right side so left values do not carry
			// over.
			if (outfit.hipLAccessoryPrefab != null) {
				HipAccessoryInfo info = outfit.hipLAccessoryPrefab.GetComponent<HipAccessoryInfo>();
				if (info) {
					xOffset = info.xOffsetStore;
					yOffset = info.yOffsetStore;
				}
			}
			
			// A null prefab makes SwitchObject return null, which is then written back to the
			// outfit below.
			character.currentHipL = SwitchObject(character.currentHipL, outfit.hipLAccessoryPrefab, outfit.hipLAccessoryTexture,
			                                    GameValues.savedHipLTexName, GameValues.savedHipLPrefabName, gameData.playerSavedOutfit.hipLAccessoryPrefab, gameData.playerSavedOutfit.hipLAccessoryTexture,
			                                     bones.leftHipBone, "baton", xOffset, yOffset, zOffset);

			xOffset = 0f;
			yOffset = 0f;
			zOffset = 0f;
			if (outfit.hipRAccessoryPrefab != null) {
				HipAccessoryInfo info = outfit.hipRAccessoryPrefab.GetComponent<HipAccessoryInfo>();
				if (info) {
					xOffset = info.xOffsetStore;
					yOffset = info.yOffsetStore;
				}
			}			
			character.currentHipR = SwitchObject(character.currentHipR, outfit.hipRAccessoryPrefab, outfit.hipRAccessoryTexture,
			                                     GameValues.savedHipRTexName, GameValues.savedHipRPrefabName, gameData.playerSavedOutfit.hipRAccessoryPrefab, gameData.playerSavedOutfit.hipRAccessoryTexture,
			                                     bones.rightHipBone, "gun", xOffset, yOffset, zOffset);
			
			
			if (character.currentHipL == null) {
				outfit.hipLAccessoryPrefab = null;
			} else {
				SetLayerRecursively(character.currentHipL, character.gameObject.layer);
			}

			if (character.currentHipR == null) {
				outfit.hipRAccessoryPrefab = null;
			} else {
				SetLayerRecursively(character.currentHipR, character.gameObject.layer);
			}

		}
	}
	

	/// <summary>
	/// Destroys the current attachment and, when a prefab is given, spawns a replacement on
	/// parentBone and returns it; without a prefab it returns null and the old object is still
	/// gone.
	/// </summary>
	GameObject SwitchObject(GameObject currObj, GameObject prefab, Texture2D texture, string texKey, string prefabKey, GameObject prefabToSaveTo, Texture2D textureToSaveTo, 
	                        Transform parentBone, string targetMatName, float xOffset, float yOffset, float zOffset) {
		// destory
		if (currObj) {
			Destroy(currObj);
		}
		if (prefab) {
			GameObject instantiatedObject = Object.Instantiate(prefab) as GameObject;			
			currObj = instantiatedObject;
			currObj.animation.enabled = false;
			// Rotation and scale 0.1 are set while the object is unparented, then it is attached
			// to the bone.
			currObj.transform.localRotation = character.transform.localRotation;
			currObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			// The parent is set before localPosition, so the offsets are measured in the bone's
			// space; e.g. xOffset 0.02 places it 0.02 along the bone's local x.
			currObj.transform.parent = parentBone;
			currObj.transform.localPosition = new Vector3(xOffset, yOffset, zOffset);
			SetLayerRecursively(currObj, LayerMask.NameToLayer("StorePopup"));

			Renderer[] renderers = currObj.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers) {
				r.gameObject.layer = this.gameObject.layer;
				// Only materials whose lowercase name contains targetMatName get the texture;
				// others keep the prefab's own textures.
				foreach (Material m in r.materials) {
					if (m.name.ToLower().Contains(targetMatName)) {
						m.mainTexture = texture;
					}
				}
			}

			return currObj;
		} else {
			// just also destroy current
			return null;
		}
	}
	
	/// <summary>
	/// Destroys all previously spawned bone accessories and spawns one per AccessoryInfo in the
	/// outfit, each attached to the bone it names.
	/// </summary>
	void SwitchNonAnimAccessoryItems(Outfit outfit) {

		if (character.currentNonAnimAccessories != null) {
			foreach (GameObject toDestroy in character.currentNonAnimAccessories) {
				Destroy(toDestroy);
			}
			character.currentNonAnimAccessories.Clear();
		}
		
		if (outfit.nonAnimAccessories != null) {
			foreach (AccessoryInfo info in outfit.nonAnimAccessories) {

				PlumberBones bones = character.GetComponent<PlumberBones>();
				if (bones && character && getGameData() != null && info) {
					// The whole AccessoryInfo object is cloned, so the AccessoryInfo on the copy
					// is read later for its renderer and texture.
					GameObject instantiatedObject = Object.Instantiate(info.gameObject) as GameObject;
					
					instantiatedObject.transform.localRotation = Quaternion.identity;
					instantiatedObject.transform.parent = bones.GetBoneFor(info.boneToAttachTo);
					instantiatedObject.transform.localScale = Vector3.one;
					instantiatedObject.transform.localPosition = Vector3.zero;
					// Offsets are scaled by 0.1 and added in world space after local reset, e.g.
					// an xOffset of 2 moves it 0.2 units along world x from the bone.
					instantiatedObject.transform.position = instantiatedObject.transform.position + new Vector3(info.xOffset*0.1f, info.yOffset*0.1f, info.zOffset*0.1f);

					// The texture is set through the copy's Renderer.material, which gives that
					// copy its own material instance.
					AccessoryInfo details = instantiatedObject.GetComponent<AccessoryInfo>();
					details.objectRenderer.material.mainTexture = details.accessoryTexture;

					SetLayerRecursively(instantiatedObject, character.gameObject.layer);
					character.currentNonAnimAccessories.Add(instantiatedObject);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Puts obj and all its descendants on newLayer, then forces every object that has a Renderer
	/// onto StorePopup, so only renderer-less nodes keep newLayer.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer) {
		obj.layer = newLayer;
		
		// GetComponentsInChildren includes obj's own Transform, so obj is visited here as well as
		// in the line above.
		foreach (Transform t in obj.GetComponentsInChildren<Transform>()) {
			t.gameObject.layer = newLayer;
		}
		
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>()) {
			r.gameObject.layer = LayerMask.NameToLayer("StorePopup");
		}
	}
	
	/// <summary>
	/// Replaces the projectile preview with one spawned at the spawn point; it logs an error and
	/// returns when the spawn point or the item's prefab is missing.
	/// </summary>
	void PreviewProjectile(ProjectileItem projectileItem) {
		if (!projectileSpawnPoint) {
			Debug.LogError("You must specify a spawn point for projectile on Preview class");
			return;
		}
		if (!projectileItem.projectilePrefab) {
			Debug.LogError("You must specify a projectile prefab on projectile store item");
			return;
		}
		// The old preview is destroyed before the new one is spawned, so at most one projectile is
		// shown.
		if (currentProjectilePreview) {
			Destroy(currentProjectilePreview);
			currentProjectilePreview = null;
		}
		// Spawned at the spawn point's world position and then parented, so the pose from
		// RotateAndPositionProjectile is relative to the spawn point.
		currentProjectilePreview = Object.Instantiate(projectileItem.projectilePrefab, projectileSpawnPoint.position, Quaternion.identity) as GameObject;
		currentProjectilePreview.transform.parent = projectileSpawnPoint.transform;
		SetLayerRecursively(currentProjectilePreview, LayerMask.NameToLayer("StorePopup"));
		RotateAndPositionProjectile(currentProjectilePreview.transform, projectileItem.projectileType);
		// The root collider is used when present, otherwise the first collider found among its
		// children; it is enabled as a trigger so the tap raycast in HandleClick can hit it.
		if (currentProjectilePreview.collider != null) {
			currentProjectilePreview.collider.enabled = true;
			currentProjectilePreview.collider.isTrigger = true;
		} else {
			Collider c = currentProjectilePreview.GetComponentInChildren<Collider>();
			c.enabled = true;
			c.isTrigger = true;
		}
	}
	
	/// <summary>
	/// Applies a hand-tuned local pose for each projectile type and adds a Rotate component so it
	/// spins; types that set no axis use Rotate's default.
	/// </summary>
	void RotateAndPositionProjectile(Transform projectile, ProjectileType type) {
		// Coin-like types such as BottleCap, Quarter and Loonie share the same rotation and spin
		// around Z.
		if (type == ProjectileType.BottleCap) {
			
			projectile.localPosition = new Vector3(-0.08f, -0.01f, -0.1256866f);
			projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
			projectile.localScale = new Vector3(0.44f, 0.44f, 0.44f);
			projectile.gameObject.AddComponent<Rotate>();
			projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
			
			
		} else if (type == ProjectileType.SeaShell) {
			projectile.localPosition = new Vector3(-0.08f, -0.17f, -0.1256866f);
			projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
			projectile.localScale = new Vector3(0.035f, 0.035f, 0.035f);
			projectile.gameObject.AddComponent<Rotate>();
			projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
		} else if (type == ProjectileType.GolfBall) {
			projectile.localPosition = new Vector3(-0.07f, 0.01f, 0.02f);
			projectile.localRotation = Quaternion.Euler(new Vector3(18.7f, 24.5f, 0.01f));
			projectile.localScale = new Vector3(0.45f, 0.45f, 0.45f);
			projectile.gameObject.AddComponent<Rotate>();
		} else if (type == ProjectileType.MiniSoccerBall) {
			projectile.localPosition = new Vector3(0, .09f, -0.2513657f);
			projectile.localRotation = Quaternion.Euler(new Vector3(337.51f, 239.17f, 312.54f));
			projectile.localScale = new Vector3(.31f, .31f, .31f);
			projectile.gameObject.AddComponent<Rotate>();
		} else if (type == ProjectileType.BouncyBall) {
			projectile.localPosition = new Vector3(-.06f, .01f, .04f);
			projectile.localRotation = Quaternion.Euler(new Vector3(6.27f, 57.02f, 36.11f));
			projectile.localScale = new Vector3(.45f, .45f, .45f);
			projectile.gameObject.AddComponent<Rotate>();
		} else if (type == ProjectileType.IceCube) {
			projectile.localPosition = new Vector3(-0.1f, 0f, 0f);
			projectile.localRotation = Quaternion.Euler(new Vector3(5.95f, 39.91f, 30.91f));
			projectile.localScale = new Vector3(.48f, .48f, .48f);
			projectile.gameObject.AddComponent<Rotate>();
		} else if (type == ProjectileType.Nut) {
			projectile.localPosition = new Vector3(-0.07f, -0.01f, -0.01f);
			projectile.localRotation = Quaternion.Euler(new Vector3(350.13f, 13.02f, 49.65f));
			projectile.localScale = new Vector3(0.36f, 0.36f, 0.36f);
			projectile.gameObject.AddComponent<Rotate>();
		} else if (type == ProjectileType.Peanut) {
			projectile.localPosition = new Vector3(-0.08f, 0.01f, 0f);
			projectile.localRotation = Quaternion.Euler(new Vector3(4.93f, 22.6f, 196.94f));
			projectile.localScale = new Vector3(0.39f, 0.39f, 0.39f);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.Quarter) {
			projectile.localPosition = new Vector3(-0.08f, -0.01f, .035f);
			projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
			projectile.localScale = new Vector3(0.44f, 0.44f, 0.44f);
			projectile.gameObject.AddComponent<Rotate>();
			projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
		} else if (type == ProjectileType.Loonie) {
			projectile.localPosition = new Vector3(-0.08f, -0.01f, .035f);
			projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
			projectile.localScale = new Vector3(0.44f, 0.44f, 0.44f);
			projectile.gameObject.AddComponent<Rotate>();
			projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
   	   } else if (type == ProjectileType.MiniDonut) {
			projectile.localPosition = new Vector3(-0.08f, -0.01f, .035f);
			projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 120.3f));
			projectile.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			projectile.gameObject.AddComponent<Rotate>();
			projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
		} else if (type == ProjectileType.Strawberry) {
			projectile.localPosition = new Vector3(-0.09f, 0f, 0f);
			projectile.localRotation = Quaternion.Euler(new Vector3(8.89f, 345.8f, 342f));
			// No scale is set here, so the strawberry keeps its prefab scale; Creamer does the
			// same.
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.Sushi) {
			projectile.localPosition = new Vector3(-0.113f, 0, 0);
			projectile.localRotation = Quaternion.Euler(new Vector3(311f, 0.0129f, 29.9f));
			projectile.localScale = new Vector3(0.03f, 0.03f, 0.03f);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.Goldfish) {
			projectile.localPosition = new Vector3(-0.142f, 0.0124f, -0.0727f);
			projectile.localRotation = Quaternion.Euler(new Vector3(7.65f, 69.69f, 332.2f));
			projectile.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.Creamer) {
			projectile.localPosition = new Vector3(-0.164f, -0.0275f, 0);
			projectile.localRotation = Quaternion.Euler(new Vector3(328.8f, 328.7f, 355.4f));
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.Armyman) {
			projectile.localPosition = new Vector3(-0.0978f, 0.0241f, -0.0523f);
			projectile.localRotation = Quaternion.Euler(new Vector3(343.9f, 191.3f, 343.9f));
			projectile.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
		} else if (type == ProjectileType.CheesePuff) {
			
			projectile.localPosition = new Vector3(-0.0811f, -0.0058f, 0f);
			projectile.localRotation = Quaternion.Euler(new Vector3(349.935f, 332.3744f, 74.11644f));
			projectile.localScale = new Vector3(0.07f, 0.07f, 0.07f);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.X;
			
		} else if (type == ProjectileType.MarshmallowChick) {
			// MarshmallowChick and GolfTee keep the prefab's rotation and set only position, scale
			// and spin axis.
			projectile.localPosition = new Vector3(-0.0811f, -0.0058f, 0);
			
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
			projectile.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			
		} else if (type == ProjectileType.GolfTee) {
			projectile.localPosition = new Vector3(-0.0811f, -0.0058f, 0);
			projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
			projectile.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		} else {
			// Unhandled types stay at the spawn point without a spin and only log this error.
			Debug.LogError("Rotation code not added for object of type " + type); 
		}
	}
	
	/// <summary>
	/// Does nothing until a preview camera is assigned; otherwise it checks the first touch each
	/// frame.
	/// </summary>
	void Update() {
		if (previewRenderCamera == null) {
			return;
		}
		
		// The counter rises every frame; after a handled tap it is reset to 0, so the next tap is
		// handled only once it reaches 31, about 31 frames later.
		framesSinceLastClick++;
		// Only the end of the first touch counts, so a drag acts once on release.
		if (Input.touchCount > 0 && framesSinceLastClick > 30) {
			Touch theTouch = Input.GetTouch(0);
			if (theTouch.phase == TouchPhase.Ended) {
				framesSinceLastClick = 0;
				HandleClick(previewRenderCamera.ScreenPointToRay(theTouch.position));
			}
		}
	}
	
	/// <summary>
	/// Casts through all colliders on the ray, so a tap behind other objects still reaches the
	/// projectile.
	/// </summary>
	void HandleClick(Ray ray) {
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		foreach (RaycastHit hit in hits) {
			// A hit on a collider tagged Projectile selects the projectile category when game data
			// is absent or the mode is Zen or Arcade; other hits are ignored.
			if (hit.collider.gameObject.tag == "Projectile" && projectileCategoryButton != null) {
				// if mode is no dollars
				if (getGameData() == null || gameData.currentGameSaveData.gameMode == GameHandler.GameMode.Zen || gameData.currentGameSaveData.gameMode == GameHandler.GameMode.Arcade) {
					projectileCategoryButton.Select();
				}
			}
		}
		
		
		
	}
}

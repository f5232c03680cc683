/*
 * Spawns a preview model of the chosen character at the "StoreModelSpawn" object and dresses it
 * with an outfit's body texture, accessory, hair and shoes. Initialize has to run first, because
 * it sets gameData and the spawn point that InitCharacter uses, and InitCharacter caches the
 * outfit and tattoo materials that the texture switches write to. Each piece switch destroys the
 * piece the character currently holds before it instantiates the new one. When shouldSave is true,
 * it also writes the asset names to PlayerPrefs and copies the piece into
 * gameData.playerSavedOutfit, or deletes those keys and clears the fields when the piece is
 * absent. SwitchPreviewToEquipped rebuilds the preview from the saved outfit without saving, and
 * SwitchSavedOutfit copies an outfit's fields into the saved outfit without touching the model.
 */
using UnityEngine;


// This class handles all of the customization popups that happen on outift selection, the task here is:
// Create an instance of the character in a head shot at his depiction at the "store", then
// Take the passed outfit, apply the customization to him, and allow him to swap outfits
// Any time the character changes pose, he should be able to save his outfit and have the change still
// exist, so we need to save and load customization effects.
public class PlayerCustomization : MonoBehaviour {

    /// <summary>
    /// The preview instance currently shown. InitCharacter keeps it when the requested model
    /// matches and replaces it otherwise.
    /// </summary>
    private StorePlumber character;
    private Transform storeCharacterTransform;
    /// <summary>
    /// Both materials are read through Renderer.material, so they are this instance's own material
    /// copies, and texture changes stay on the preview model.
    /// </summary>
    private Material storeCharacterOutfitMaterial;
    private Material storeCharacterTattooMaterial;

    private GameData gameData;

    private GameObject modelSpawnPoint;
	
    /// <summary>
    /// The string comparison is exact and case-sensitive. Only the FemalePlumber enum name maps to
    /// FemalePlumber; "femaleplumber", null or any other string falls back to MalePlumber.
    /// </summary>
    public static Outfit.CharacterModel ModelForString(string s) {
        if (s == Outfit.CharacterModel.FemalePlumber.ToString()) {
            return Outfit.CharacterModel.FemalePlumber;
        }

        return Outfit.CharacterModel.MalePlumber;
    }


    //Grab the gameData (duh)
    public void SetGameData(GameData gD)
    {
        gameData = gD;
    }

    public void Initialize(GameData gD) {
        // The lookup is by exact object name. InitCharacter reads this object's position, so it
        // must exist in the scene before any character is spawned.
        modelSpawnPoint = GameObject.Find("StoreModelSpawn");
        SetGameData(gD);

        character = InitCharacter(gameData.outfitProperties.modelToUse);
    }

    private void initCharacterMaterials()
    {
        storeCharacterOutfitMaterial = character.outfitGeo.material;
        storeCharacterTattooMaterial = character.buttTattooGeo.material;
    }


    /// <summary>
    /// Reuses the current preview when its model already matches. Otherwise it loads every
    /// StorePlumber prefab under Resources/GameCharacters/Store and instantiates the first one
    /// whose characterModel matches, placed at the spawn point plus that prefab's own offsets. For
    /// example, a spawn point at (1, 0, 5) with xOffset 0.5 gives x = 1.5. It returns null when no
    /// prefab matches.
    /// </summary>
    public StorePlumber InitCharacter (Outfit.CharacterModel model) {

        // Destroy takes effect at the end of the frame. The field is overwritten below once a
        // matching prefab is instantiated.
        if (character != null && character.characterModel != model) {
            Destroy(character.gameObject);
        }

        // Returning early keeps the existing hair, accessory and shoes, which the Switch methods
        // then replace piece by piece.
        if (character != null && character.characterModel == model) return character;

        Object[] store_models = Resources.LoadAll("GameCharacters/Store", typeof(StorePlumber));

        foreach (StorePlumber store_model in store_models) {
            
            if (store_model.characterModel == model) {

                StorePlumber storeCharacterInst = Instantiate (store_model) as StorePlumber;

                storeCharacterInst.transform.position = new Vector3(
                    modelSpawnPoint.transform.position.x + store_model.xOffset,
                    modelSpawnPoint.transform.position.y + store_model.yOffset,
                    modelSpawnPoint.transform.position.z + store_model.zOffset);

                character = storeCharacterInst;
                storeCharacterTransform = storeCharacterInst.transform;
                // Must follow the character assignment, because it reads the new instance's outfit
                // and tattoo renderers.
                initCharacterMaterials();

                return storeCharacterInst;
            }
        }

        return null;
    }
	
	
	public void SwitchOutfit(Outfit outfit, bool shouldSave) {
        // The model has to be settled first, because every later switch works on character and on
        // the materials cached by InitCharacter.
        InitCharacter(gameData.currentStoreModel);

        // Every preview rebuild sets this same fixed pose, so the model faces the camera the same
        // way after a swap.
        character.gameObject.transform.rotation = Quaternion.Euler(new Vector3(12f, 114, 0f));
		
		// Outfit
		SwitchOutfit(outfit.outfitTexture, shouldSave);
		
		// Accessory
		SwitchAccessory(outfit.plumberAccessory, shouldSave);
        
		// Hair
		GameObject hair = SwitchHair(outfit, shouldSave);

        // Shoe
        SwitchShoes(outfit,shouldSave);

        if (shouldSave) {
            // The model choice becomes the player's model only when saving; a plain preview leaves
            // currentModel unchanged.
            gameData.currentModel = gameData.currentStoreModel;
        }
	}

    // This is necessary in case the player LEAVES without saving his final outfit he set up, we need to do this so 
    // he comes back to the same spot in the game with his saved outfit
    public void SwitchPreviewToEquipped() {

        // Uses the saved model and outfit with shouldSave false, so no PlayerPrefs keys are
        // written. A null saved body texture still records the material's current texture back
        // into the saved outfit.
        InitCharacter(gameData.currentModel);

        character.gameObject.transform.rotation = Quaternion.Euler(new Vector3(12f, 114, 0f));

        // Outfit
        SwitchOutfit(gameData.playerSavedOutfit.outfitTexture, false);

        // Accessory
        SwitchAccessory(gameData.playerSavedOutfit.plumberAccessory, false);

        // Hair
        GameObject hair = SwitchHair(gameData.playerSavedOutfit, false);

        // Shoe
        SwitchShoes(gameData.playerSavedOutfit, false);
    }

    public void SwitchSavedOutfit(Outfit outfit, Texture2D tattooTex, Texture2D femaleTattooTex, bool shouldSave)
    {
        // Falls back to the GameData singleton so this can be called before Initialize or
        // SetGameData.
        if (gameData == null) gameData = GameData.GetInstance;

        // Each field is assigned, not cloned, so the saved outfit refers to the same textures and
        // prefabs as the passed outfit.
        gameData.playerSavedOutfit.outfitTexture = outfit.outfitTexture;
        gameData.playerSavedOutfit.hatTexture = outfit.hatTexture;
        gameData.playerSavedOutfit.hairTexture = outfit.hairTexture;
        gameData.playerSavedOutfit.hairPrefab = outfit.hairPrefab;
        gameData.playerSavedOutfit.plumberAccessory = outfit.plumberAccessory;
        
        // Shoe
        gameData.playerSavedOutfit.shoeLPrefab = outfit.shoeLPrefab;
        gameData.playerSavedOutfit.shoeRPrefab = outfit.shoeRPrefab;
        gameData.playerSavedOutfit.shoeTextureL = outfit.shoeTextureL;
        gameData.playerSavedOutfit.shoeTextureR = outfit.shoeTextureR;

        gameData.playerSavedOutfit.hipLAccessoryPrefab = outfit.hipLAccessoryPrefab;
        gameData.playerSavedOutfit.hipRAccessoryPrefab = outfit.hipRAccessoryPrefab;
        gameData.playerSavedOutfit.hipLAccessoryTexture = outfit.hipLAccessoryTexture;
        gameData.playerSavedOutfit.hipRAccessoryTexture = outfit.hipRAccessoryTexture;

        // Need both belt textures saved out
        gameData.playerSavedOutfit.femaleTattooTexture = femaleTattooTex;
        gameData.playerSavedOutfit.tattooTexture = tattooTex;

        gameData.playerSavedOutfit.nonAnimAccessories = outfit.nonAnimAccessories;
    }

    /// <summary>
    /// A null texture keeps the current look and writes the material's present texture into the
    /// saved outfit, even when shouldSave is false. Otherwise the texture is always shown, and it
    /// is recorded only when saving.
    /// </summary>
    private void SwitchOutfit(Texture2D textureToApply, bool shouldSave) {
        if (textureToApply != null) {
            storeCharacterOutfitMaterial.mainTexture = textureToApply;

            if (shouldSave && textureToApply != null) {
                // Only the texture's asset name is stored in PlayerPrefs, not the texture itself.
                PlayerPrefs.SetString(GameValues.savedOutfitTextureName, textureToApply.name);
                gameData.playerSavedOutfit.outfitTexture = textureToApply;
            }
        } else {
            // The cast expects the material's current texture to be a Texture2D.
            gameData.playerSavedOutfit.outfitTexture = (Texture2D)storeCharacterOutfitMaterial.mainTexture;
        }
	}

    // Switches and saves out tattoos, they are not treated as if they are saved in "save outfit" but instead always saved on their own
    public void SwitchTattoo(Texture2D textureToApply, bool shouldSave)
    {
        // If we are requesting a tattoo to apply, set it to the buttTattooTexture, this way we can keep these around
        if (textureToApply != null)
        {

            // The preview always shows the tattoo; shouldSave only controls whether it is
            // persisted below.
            storeCharacterTattooMaterial.mainTexture = textureToApply;
            if (shouldSave && textureToApply != null)
            {
                Debug.LogError ("Settign tattoo to: " + textureToApply.name);
                // The name goes to its own PlayerPrefs key, separate from the outfit keys.
                PlayerPrefs.SetString(GameValues.savedTattooTextureName, textureToApply.name);
                gameData.playerSavedOutfit.tattooTexture = textureToApply;

            }



            // Pixel Offset for female tattoos, from the tattoo and model shown; any other gets none
            storeCharacterTattooMaterial.SetTextureOffset("_MainTex", Vector2.zero);
            // The offset was reset to zero just above, so one tattoo's shift never carries over to
            // the next. On the female model the first matching name wins, and matching is
            // case-sensitive: a name containing both "Tribal" and "Flower" gets (0.02, 0). The
            // male model keeps a zero offset.
            if (character.characterModel == Outfit.CharacterModel.FemalePlumber)
            {
                if (textureToApply.name.Contains("Mom"))
                    storeCharacterTattooMaterial.SetTextureOffset("_MainTex", new Vector2(0.02f, 0.05f));
                else if (textureToApply.name.Contains("Tribal"))
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0.02f, 0f));
                else if (textureToApply.name.Contains ("Butterfly"))
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0f, 0.05f));
                else if (textureToApply.name.Contains ("Flower"))
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0.05f, 0.06f));
                else if (textureToApply.name.Contains("lips"))
                    storeCharacterTattooMaterial.SetTextureOffset("_MainTex", new Vector2(0.03f, 0.06f));
                else if (textureToApply.name.Contains ("rose")) 
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0.03f, 0.05f));
                else if (textureToApply.name.Contains ("daddys")) 
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0f, 0.05f));
                else if (textureToApply.name.Contains ("squid")) 
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0.02f, 0.07f));
                else if (textureToApply.name.Contains ("stars")) 
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (-0.02f, 0.02f));
                else if (textureToApply.name.Contains ("Target")) 
                    storeCharacterTattooMaterial.SetTextureOffset ("_MainTex", new Vector2 (0f, 0.02f));

            }



        }
        else
        {
            // A null texture clears the tattoo and persists that choice whatever shouldSave is:
            // the default name is stored and the blank texture is both saved and shown.
            PlayerPrefs.SetString(GameValues.savedTattooTextureName, GameValues.defaultTattoo);
            gameData.playerSavedOutfit.tattooTexture = gameData.blankTattoo;
            storeCharacterTattooMaterial.mainTexture = gameData.blankTattoo;
        }
    }
	
	/// <summary>
	/// The current accessory is always destroyed first. A new one is built from the accessory's
	/// sittingAccessory prefab, parented to the character root at local (0, 1.05, 0.2) with no
	/// rotation and unit scale. Its renderers are moved onto this component's layer.
	/// </summary>
	private void SwitchAccessory(AccessoryHelper accessory, bool shouldSave) {
		if (character.currentAccessory) {
			Destroy(character.currentAccessory);
		}
		
		if (accessory) {
			if (shouldSave) {
				PlayerPrefs.SetString(GameValues.savedAccessoryName, accessory.name);

                gameData.playerSavedOutfit.plumberAccessory = accessory;
			}
            GameObject thisAcc = Instantiate(accessory.sittingAccessory) as GameObject;
            character.currentAccessory = thisAcc;
            // Turning off the legacy Animation component keeps the accessory from playing its
            // animation while it is shown on the preview.
            thisAcc.animation.enabled = false;
			
			// The parent is set before the local values so that those values are measured from the
			// character root.
			thisAcc.transform.parent = storeCharacterTransform;
			thisAcc.transform.localPosition = new Vector3(0f, 1.05f, 0.2f);
			thisAcc.transform.localRotation = Quaternion.Euler(Vector3.zero);
			thisAcc.transform.localScale = Vector3.one;

			Renderer[] renderInch = thisAcc.GetComponentsInChildren<Renderer>();
			
			foreach (Renderer rend in renderInch) {
				rend.gameObject.layer = this.gameObject.layer;
				
			}
		} else {
			if (shouldSave) {
				PlayerPrefs.DeleteKey(GameValues.savedAccessoryName);
				// The accessory is null here, so saving clears the saved accessory after its key
				// is deleted.
				gameData.playerSavedOutfit.plumberAccessory = accessory;
			}
		}
	}
	
	/// <summary>
	/// Returns the new hair instance, or null when the outfit has no hair prefab. When saving with
	/// a prefab, hairTexture must be set, because its name is read for the PlayerPrefs key. The hat
	/// key is written or deleted to match hatTexture.
	/// </summary>
	private GameObject SwitchHair (Outfit outfit, bool shouldSave) {
		
		if (character.currentHair) {
			Destroy(character.currentHair);
		}
		
		if (outfit.hairPrefab) {
            
			if (shouldSave) {
				PlayerPrefs.SetString (GameValues.savedHairTextureName, outfit.hairTexture.name);
                PlayerPrefs.SetString (GameValues.savedHairPrefabName, outfit.hairPrefab.name);
				if (outfit.hatTexture) {
					PlayerPrefs.SetString (GameValues.savedHatTextureName, outfit.hatTexture.name);
				} else {
					PlayerPrefs.DeleteKey (GameValues.savedHatTextureName);
				}

                gameData.playerSavedOutfit.hairPrefab = outfit.hairPrefab;
                gameData.playerSavedOutfit.hairTexture = outfit.hairTexture;
                gameData.playerSavedOutfit.hatTexture = outfit.hatTexture;
			}

			// The new hair is stored on the character so the next SwitchHair call can destroy it.
			GameObject hairInst = Instantiate (outfit.hairPrefab) as GameObject;
            character.currentHair = hairInst;
            character.currentHair.animation.enabled = false;

            // Scale and rotation are set before parenting, and the parent assignment below keeps
            // the world pose, so they hold in world space.
            character.currentHair.transform.localScale = new Vector3(0.1f,0.1f,0.1f);

            character.currentHair.transform.localRotation = character.transform.localRotation;
            PlumberBones plumberBones = character.GetComponent<PlumberBones>();

            Transform headBone = plumberBones.hairBone;

            Debug.Log("Head bone position: " + headBone.localPosition);
            // The hair is placed at the model root rather than at the bone. Parenting keeps this
            // world position, so the hair then follows the bone from that offset.
            character.currentHair.transform.position = character.transform.position;

            character.currentHair.transform.parent = headBone;
			
			Renderer[] renderInch = character.currentHair.GetComponentsInChildren <Renderer> ();
            foreach (Renderer rend in renderInch) {
				rend.gameObject.layer = this.gameObject.layer;

                // Renderer.materials returns per-renderer copies, so retexturing here does not
                // alter the prefab's shared materials.
                foreach (Material mat in rend.materials) {
                    // Switch textures for hairs
                    if (mat.name.ToLower().Contains("hair")) {
                        mat.mainTexture = outfit.hairTexture;
                    }
                    // Both checks run, so a material whose name contains both "hair" and "hat"
                    // ends up with the hat texture.
                    if (mat.name.ToLower().Contains("hat")) {
                        mat.mainTexture = outfit.hatTexture;
                    }
                }		
			}
			return character.currentHair;
		} else {
			if (shouldSave) {
				PlayerPrefs.DeleteKey (GameValues.savedHairTextureName);
                PlayerPrefs.DeleteKey(GameValues.savedHairPrefabName);

                // Clears all three hair-related saved fields together, so the hat is dropped along
                // with the hair.
                gameData.playerSavedOutfit.hairPrefab = null;
                gameData.playerSavedOutfit.hairTexture = null;
                gameData.playerSavedOutfit.hatTexture = null;
			}
			
			return null;
		}	
	}

    // Store the prefabs in our player data for when we set the game up next, or when a preview swap happens
    private void SwitchShoes(Outfit outfit, bool shouldSave){

        // The shoe bones come from PlumberBones on the store model; without that component no shoe
        // changes. Each side goes through SwitchObject with ref to the saved-outfit fields, so
        // saving writes those fields directly, and the offsets are zero.
        PlumberBones plumberBones = character.GetComponent<PlumberBones>();

        if (character == null || plumberBones == null) {
            return;
        }

        // The returned instance is stored back on the character, because SwitchObject cannot
        // replace the caller's reference to the old shoe.
        character.currentShoeL = SwitchObject(character.currentShoeL, outfit.shoeLPrefab, outfit.shoeTextureL, 
            GameValues.savedShoeLTexName, GameValues.savedShoeLPrefabName, 
            ref gameData.playerSavedOutfit.shoeLPrefab, ref gameData.playerSavedOutfit.shoeTextureL,
            plumberBones.leftShoeBone, "shoe", shouldSave, 0f, 0f, 0f);

        character.currentShoeR = SwitchObject(character.currentShoeR, outfit.shoeRPrefab, outfit.shoeTextureR,
            GameValues.savedShoeRTexName, GameValues.savedShoeRPrefabName,
            ref gameData.playerSavedOutfit.shoeRPrefab, ref gameData.playerSavedOutfit.shoeTextureR,
            plumberBones.rightShoeBone, "shoe", shouldSave, 0f, 0f, 0f);

        // SwitchObject returns null only when the prefab was null or did not instantiate as a
        // GameObject, so these lines change the caller's Outfit only in that case.
        if (character.currentShoeL == null) {
            outfit.shoeLPrefab = null;
        }
        if (character.currentShoeR == null) {
            outfit.shoeRPrefab = null;
        }
    }

    // Switch prefabToSaveTo to the value of prefab if shouldSave is true
    // Return the instantiated object.
    private GameObject SwitchObject(GameObject currObj, GameObject prefab, Texture2D texture, string texKey, string prefabKey, ref GameObject prefabToSaveTo, ref Texture2D textureToSaveTo, Transform parentBone, string targetMatName, bool shouldSave, float xOffset, float yOffset, float zOffset) {
        // Destroys the old object and, when a prefab is given, instantiates it on parentBone with
        // texture applied to materials whose lowercased name contains targetMatName. Since names
        // are lowercased first, targetMatName must be lowercase; "shoe" matches "Shoe_Mat".
        if (currObj) {
            Destroy (currObj);
        }

        if (prefab) {
            if (shouldSave) {
                // When saving with a prefab, texture must not be null, because its name is read
                // here.
                PlayerPrefs.SetString(texKey, texture.name);
                PlayerPrefs.SetString(prefabKey, prefab.name);

                prefabToSaveTo = prefab; //outfit
                textureToSaveTo = texture; //outfit
            }

            GameObject instantiatedObject = Instantiate(prefab) as GameObject;
            currObj = instantiatedObject;
            // As with hair and accessories, the legacy Animation is disabled so the piece holds
            // still on the preview.
            currObj.animation.enabled = false;

            currObj.transform.localRotation = character.transform.localRotation;
            currObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            currObj.transform.position = parentBone.transform.position;
                
            // Offsets are added in world space after snapping to the bone. A bone at (0, 0.2, 1)
            // with yOffset 0.1 gives (0, 0.3, 1).
            currObj.transform.position = new Vector3(currObj.transform.position.x + xOffset, currObj.transform.position.y + yOffset, currObj.transform.position.z + zOffset);

            // Parenting keeps the world position just set, so the object then moves with the bone.
            currObj.transform.parent = parentBone;

            Renderer[] renderInch = currObj.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderInch) {
                rend.gameObject.layer = this.gameObject.layer;

                foreach (Material mat in rend.materials) {
                    // Switch textures for shoes
                    if (mat.name.ToLower().Contains(targetMatName)) {
                        mat.mainTexture = texture;
                        Debug.Log("Switch Object: Found  material " + mat + " on object " + currObj + " and set texture: " + texture);
                    }
                }
            }
            return currObj;
        } else {
            if (shouldSave) {
                PlayerPrefs.DeleteKey(texKey);
                PlayerPrefs.DeleteKey(prefabKey);

                // With no prefab, saving clears both saved fields through the refs after deleting
                // their keys.
                prefabToSaveTo = null;
                textureToSaveTo = null;
            }
            return null;
        }
    }
}

/*
 * Holds a fixed list of trophy spots set up in the inspector and places trophies into them.
 * TrophyPopup checks IsFull before calling AddTrophy. AddTrophy puts the trophy in the first spot
 * that has none, parents the trophy and its count label to that spot's transform, and places an
 * optional new-trophy icon relative to the label. IsEmpty lets the popup hide shelves that
 * received nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrophyShelf : MonoBehaviour {
    
    public List<SpotInfo> currentSpots;
    
    public TrophyPopup trophyPopup;
    
    void Start() {
        trophyPopup = FindObjectOfType(typeof(TrophyPopup)) as TrophyPopup;
    }
    
    [System.Serializable]
    public class SpotInfo {
        public Trophy trophy;
        public SpriteText trophyText;
        public GameObject trophyDot;
        public Transform trans;
    }
    
    /// <summary>
    /// Returns the first spot whose trophy is null, or -1 when every spot is taken.
    /// </summary>
    private int GetNextEmptySpot() {
        for(int i= 0; i < currentSpots.Count; i++) {
            if(currentSpots[i].trophy == null) {
                return i;
            }
        }
        
        return -1;
    }
    
    public bool IsFull() {
        foreach(SpotInfo s in currentSpots) {
            if(s.trophy == null) {
                return false;
            }
        }
        
        return true;
    }
    
    public bool IsEmpty() {
        foreach(SpotInfo s in currentSpots) {
            if(s.trophy != null) {
                return false;
            }
        }
        
        return true;
    }
    
    
    /// <summary>
    /// Callers must check IsFull first: on a full shelf idx is -1, and indexing currentSpots with
    /// it throws.
    /// </summary>
    public void AddTrophy(Trophy trophyToAdd, SpriteText trophyText, GameObject newIcon) {
        int idx = GetNextEmptySpot();
        
        currentSpots[idx].trophy = trophyToAdd;
        currentSpots[idx].trophy.transform.parent = currentSpots[idx].trans;
        currentSpots[idx].trophy.transform.localPosition = Vector3.zero;
        
        currentSpots[idx].trophyText = trophyText;
        currentSpots[idx].trophyText.transform.parent = currentSpots[idx].trans;  
        // The label is offset in world space from the trophy: 0.5 to the right, 0.55 down and 0.3
        // toward lower z.
        currentSpots[idx].trophyText.transform.position = new Vector3(currentSpots[idx].trophy.transform.position.x + 0.5f, 
                                                                      currentSpots[idx].trophy.transform.position.y - 0.55f,
                                                                      currentSpots[idx].trophy.transform.position.z - 0.3f
                                                                      );
        
        int trophyCount = GameValues.LoadTrophyCount(currentSpots[idx].trophy.trophyName);
            
        // Counts of 0 or 1 show no number, and counts above 99 are shown as 99. Two-digit counts
        // widen the frame to 1.35 and shift the label 0.07 to the left; for example, 150 shows 99
        // with the wide frame.
        if(trophyCount > 1) {
            
            if(trophyCount > 99) {
                trophyCount = 99; //To not break the layout
            }
            trophyText.Text = trophyCount.ToString();
            
            if(trophyCount >= 10) {//Numbers bigger than 1 digit are cut off, need to expand the frame and just this way negative scale doesnt work
                GameObject frame = trophyText.gameObject.GetComponentInChildren<SpriteRoot>().gameObject;
                frame.transform.localScale = new Vector3(1.35f, 1.0f, 1.0f);
                
                Vector3 temppos = trophyText.transform.localPosition;
                temppos.x -= 0.07f;
                
                trophyText.transform.localPosition = temppos;
            }
        } else {
            //No text instead of 0
            trophyText.gameObject.GetComponentInChildren<SpriteRoot>().Hide(true);
            trophyText.Text = string.Empty;
        }
        
        if(newIcon != null) {
            // Position in front of count
            newIcon.transform.parent = currentSpots[idx].trans;
            // The label and the icon share the spot as parent, so the label's local position
            // carries over: the icon sits 1 to the left and 1.2 up, and it follows the label's
            // two-digit shift.
            Vector3 tempPos = trophyText.transform.localPosition;
            tempPos.x -= 1f;
            tempPos.y += 1.2f; 
            newIcon.transform.localPosition = tempPos;
        }
    }
}

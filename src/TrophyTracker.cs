/*
 * Loads every Trophy asset under the Collections/Trophies resources folder into a list when it
 * wakes, exposes that list through Trophies, and keeps the object across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrophyTracker : MonoBehaviour {

    private List<Trophy> trophies;

    public List<Trophy> Trophies
    {
        get
        {
            return trophies;
        }
    }

	// Use this for initialization
	void Awake () {
        DontDestroyOnLoad(this.gameObject);
        trophies = new List<Trophy>();
        Object[] objs = Resources.LoadAll("Collections/Trophies/", typeof(Trophy));
        foreach (object obj in objs)
        {
            trophies.Add(obj as Trophy);
        }
	}
}

/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behavior.
 */
using UnityEngine;
using BrinerexAds;

public class BrinerexAdsDemoOld : MonoBehaviour {
}

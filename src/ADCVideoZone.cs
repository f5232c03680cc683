/*
 * Pairs a zone identifier string with its video zone type, both set once by the constructor.
 */
using UnityEngine;

public class ADCVideoZone {

	public ADCVideoZoneType zoneType;
	public string zoneId = "";

	public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType){
		zoneId = newZoneId;
		zoneType = newVideoZoneType;
	}
}

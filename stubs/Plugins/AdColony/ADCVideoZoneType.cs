// Stand-in for the AdColony plug-in's ADCVideoZoneType: the game only names the type (ADCVideoZone), no value.
public enum ADCVideoZoneType
{
}

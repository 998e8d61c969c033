/// <summary>
/// The member names are the Unity Ads placement ids.
/// </summary>
public enum AdPlacementID
{
	none,
	discardVideo,
	undoVideo
}

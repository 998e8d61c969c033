/// <summary>
/// Names the two kinds of ad placement: banner or interstitial.
/// </summary>
public enum AdPlacement
{
	banner,
	interstitial
}

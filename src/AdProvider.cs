/// <summary>
/// Names the two ad networks an ad can come from.
/// </summary>
public enum AdProvider
{
	FacebookAudienceNetwork,
	UnityAds
}

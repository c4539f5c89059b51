/// <summary>
/// Names two kinds of ad, VIDEO and INTERSTITIAL; VIDEO is 0, INTERSTITIAL 1.
/// </summary>
public enum AdType
{
	VIDEO, INTERSTITIAL
}

/// <summary>
/// An ad network as AdsManager drives it: preload, ask whether an ad is ready, show it.
/// </summary>
public interface IAdEngine
{
	bool IsAdLoaded(AdType type);
	void PreloadAd(AdType type);
	void ShowAd(AdType type, AdCallback callback);
}

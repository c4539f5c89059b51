/// <summary>
/// How an ad ended. WatchSuccessful is the name the upgrade popup tests for; it is the same value as WATCHED,
/// which the ad engine and the ads manager report.
/// </summary>
public enum AdStatus
{
	ERROR, SKIPPED, WATCHED,
	WatchSuccessful = WATCHED
}

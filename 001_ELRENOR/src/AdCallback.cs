/// <summary>
/// Called once an ad has been shown, skipped or has failed.
/// </summary>
public delegate void AdCallback(AdStatus status);

namespace TORVEVIK.UnityToolkit.Ads
{
	/// <summary>
	/// Finished: watched to the end, the only result a rewarded ad pays for. Success: the show went
	/// through without telling how it ended. Skipped: closed early, failed or missing.
	/// </summary>
	public enum AdResult
	{
		Finished,
		Success,
		Skipped
	}

	public delegate void AdCallback(AdResult result);
}

namespace LanriTec
{
	/// <summary>
	/// Phone popup of the Twinkle messenger; the popup list holds its prefab.
	/// </summary>
	public class PhoneTwinkleMessenger : PhonePopup
	{
	}
}

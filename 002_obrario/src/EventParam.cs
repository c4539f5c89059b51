using System.Runtime.InteropServices;

namespace obrario
{
	/// <summary>
	/// One name/value parameter of an analytics event; marshalled to native code as an array of
	/// two string pointers each, so the field order must match the native struct.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct EventParam
	{
		public string name;
		public string value;

		public EventParam( string name, string value )
		{
			this.name = name;
			this.value = value;
		}
	}
} // namespace obrario

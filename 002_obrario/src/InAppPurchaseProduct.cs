using System.Runtime.InteropServices;

namespace obrario
{
	/// <summary>
	/// A store product as reported by the native products request; read from native memory, so
	/// the field order and types must match the native struct.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct InAppPurchaseProduct
	{
		public string productId;
		public string title;
		public string description;
		public double price;
		public string currency;
	}
} // namespace obrario

namespace obrario
{
	/// <summary>
	/// Error codes the native SDK writes into the errorCode slots and names through
	/// toHumanReadable; sent as integer values, so the order must match the native side.
	/// </summary>
	public enum ErrorCode
	{
		kErrorNone,
		kErrorStoreUnavailable,
		kErrorUnknown
	};
} // namespace obrario

namespace obrario
{
	/// <summary>
	/// Verbosity of the native SDK's log; sent as its integer value, so the order must match the
	/// native side and the name table the logger listener indexes.
	/// </summary>
	public enum LogLevel
	{
		kLogLevelNone,
		kLogLevelFatal,
		kLogLevelError,
		kLogLevelWarn,
		kLogLevelInfo,
		kLogLevelDebug,
		kLogLevelAll
	};
} // namespace obrario

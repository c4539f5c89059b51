/* Stand-in for the native PellaNo SDK that 002_obrario calls through DllImport("__Internal"):
 * shared declarations of the C sources built into lib__Internal.so. Integer values follow the
 * C# enums in 002_obrario/src (ErrorCode, LogLevel, InAppPurchaseEvent.EventType). */
#ifndef PELLANO_H
#define PELLANO_H

#define PN_EXPORT __attribute__((visibility("default")))

/* C# bool in a delegate or P/Invoke signature is a 4-byte int. */
typedef int pn_bool;

enum { kErrorNone, kErrorStoreUnavailable, kErrorUnknown };

enum { kLogLevelNone, kLogLevelFatal, kLogLevelError, kLogLevelWarn, kLogLevelInfo, kLogLevelDebug, kLogLevelAll };

/* Copies a string with malloc: the .NET marshaller frees a returned string with free(). */
char *pn_strdup(const char *s);

#endif

/* Stand-in for the native PellaNo SDK (obrario.PellaNoSdk): log level, global id listener and the
 * error code names. No server assigns a global id and the stand-in writes no log, so the
 * listeners are kept and never called. */
#include <stdlib.h>
#include <string.h>
#include "pellano.h"

typedef pn_bool (*LoggerListener)(int logLevel, const char *tag, const char *msg);
typedef void (*GlobalIdListener)(const char *globalId, void *param);

static int logLevel = kLogLevelNone;
static LoggerListener loggerListener;
static GlobalIdListener globalIdListener;
static void *globalIdListenerParam;

char *pn_strdup(const char *s)
{
	size_t n = strlen(s) + 1;
	char *copy = malloc(n);
	memcpy(copy, s, n);
	return copy;
}

PN_EXPORT void PellaNoSdk_setLogLevel(int level, LoggerListener listener)
{
	logLevel = level;
	loggerListener = listener;
}

/* Debug mode: every level is logged. */
PN_EXPORT void PellaNoSdk_enableLogLevel(void)
{
	logLevel = kLogLevelAll;
}

PN_EXPORT void PellaNoSdk_setGlobalIdListener(GlobalIdListener listener, void *param)
{
	globalIdListener = listener;
	globalIdListenerParam = param;
}

PN_EXPORT char *Types_toHumanReadable(int errorCode)
{
	switch (errorCode) {
	case kErrorNone:
		return pn_strdup("No error");
	case kErrorStoreUnavailable:
		return pn_strdup("Store unavailable");
	default:
		return pn_strdup("Unknown error");
	}
}

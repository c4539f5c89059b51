/* Stand-in for the native PellaNo event tracker (obrario.AppEventTracker): keeps every event it
 * is sent, with its parameters, in memory. The PellaNoTest_* functions are for tests only: they
 * read back what was tracked. */
#include <stdlib.h>
#include <string.h>
#include "pellano.h"

typedef struct {
	const char *name;
	const char *value;
} EventParam;

typedef struct {
	char *name;
	unsigned nParams;
	EventParam *params;
} TrackedEvent;

typedef struct {
	pn_bool (*initialize)(void);
	void (*trackEvent)(const char *name, unsigned nParams, const EventParam *params);
} AppEventTrackerFuncs;

static TrackedEvent *events;
static unsigned eventCount;
static unsigned eventCapacity;

static pn_bool initialize(void)
{
	return 1;
}

/* The marshaller frees the strings after the call, so they are copied. */
static void trackEvent(const char *name, unsigned nParams, const EventParam *params)
{
	if (eventCount == eventCapacity) {
		eventCapacity = eventCapacity ? eventCapacity * 2 : 16;
		events = realloc(events, eventCapacity * sizeof(TrackedEvent));
	}
	TrackedEvent *evt = &events[eventCount++];
	evt->name = pn_strdup(name ? name : "");
	evt->nParams = nParams;
	evt->params = calloc(nParams ? nParams : 1, sizeof(EventParam));
	for (unsigned i = 0; i < nParams; i++) {
		evt->params[i].name = pn_strdup(params[i].name ? params[i].name : "");
		evt->params[i].value = pn_strdup(params[i].value ? params[i].value : "");
	}
}

static const AppEventTrackerFuncs functions = { initialize, trackEvent };

PN_EXPORT const AppEventTrackerFuncs *AppEventTracker_Functions(void)
{
	return &functions;
}

PN_EXPORT int PellaNoTest_trackedEventCount(void)
{
	return (int)eventCount;
}

/* Name of the index-th tracked event, or null past the end. */
PN_EXPORT char *PellaNoTest_trackedEventName(int index)
{
	if (index < 0 || (unsigned)index >= eventCount)
		return NULL;
	return pn_strdup(events[index].name);
}

/* Value of the named parameter of the index-th tracked event, or null when it has none. */
PN_EXPORT char *PellaNoTest_trackedEventParam(int index, const char *paramName)
{
	if (index < 0 || (unsigned)index >= eventCount || !paramName)
		return NULL;
	for (unsigned i = 0; i < events[index].nParams; i++) {
		if (strcmp(events[index].params[i].name, paramName) == 0)
			return pn_strdup(events[index].params[i].value);
	}
	return NULL;
}

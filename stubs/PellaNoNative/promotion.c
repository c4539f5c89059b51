/* Stand-in for the native PellaNo cross-promotion (obrario.Promotion): there is never a promotion
 * to show, so enforce keeps the event it is asked for, shows nothing, calls the closed callback at
 * once and answers false. The PellaNoTest_* functions are for tests only: they read back the events
 * asked for. */
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include "pellano.h"

typedef struct {
	unsigned levelChapter;
	unsigned levelNumber;
	int levelType;
	int type;
	int status;
} PromotionEvent;

typedef void (*ClosedCallback)(void *param);

typedef struct {
	void (*initialize)(void);
	pn_bool (*enforce)(const PromotionEvent *evt, ClosedCallback callback, void *callbackParam, int *errorCode);
} PromotionFuncs;

static PromotionEvent *asked;
static unsigned askedCount;
static unsigned askedCapacity;

static void initialize(void)
{
}

static pn_bool enforce(const PromotionEvent *evt, ClosedCallback callback, void *callbackParam, int *errorCode)
{
	if (askedCount == askedCapacity) {
		askedCapacity = askedCapacity ? askedCapacity * 2 : 16;
		asked = realloc(asked, askedCapacity * sizeof(PromotionEvent));
	}
	asked[askedCount++] = *evt;
	if (errorCode)
		*errorCode = kErrorNone;
	if (callback)
		callback(callbackParam);
	return 0;
}

static const PromotionFuncs functions = { initialize, enforce };

PN_EXPORT const PromotionFuncs *Promotion_Functions(void)
{
	return &functions;
}

PN_EXPORT int PellaNoTest_promotionCount(void)
{
	return (int)askedCount;
}

/* The index-th event asked for, as "type status chapter_number_levelType" in the C# enums' integer
 * values, or null past the end. */
PN_EXPORT char *PellaNoTest_promotionEvent(int index)
{
	char text[64];
	if (index < 0 || (unsigned)index >= askedCount)
		return NULL;
	snprintf(text, sizeof text, "%d %d %u_%u_%d", asked[index].type, asked[index].status,
		 asked[index].levelChapter, asked[index].levelNumber, asked[index].levelType);
	return pn_strdup(text);
}

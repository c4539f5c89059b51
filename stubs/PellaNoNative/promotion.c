/* Stand-in for the native PellaNo cross-promotion (obrario.Promotion): there is never a promotion
 * to show, so enforce shows nothing, calls the closed callback at once and answers false. */
#include <stddef.h>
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

static void initialize(void)
{
}

static pn_bool enforce(const PromotionEvent *evt, ClosedCallback callback, void *callbackParam, int *errorCode)
{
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

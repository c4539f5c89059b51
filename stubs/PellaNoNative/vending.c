/* Stand-in for the native PellaNo vending (obrario.Vending): there is no store, so it answers
 * unpaid. The full game is locked, a fixed number of levels is free, the paywall closes as
 * cancelled, and purchase and restore requests unlock nothing. Only a test's own call to
 * PellaNoTest_setFullGameUnlocked marks the game paid. */
#include <stddef.h>
#include "pellano.h"

#define NUMBER_OF_FREE_LEVELS 10

/* Values of obrario.InAppPurchaseEvent.EventType. */
enum { kPurchaseStarted, kPurchaseSucceeded, kPurchaseFailed, kPurchaseProductRestored, kPurchaseRestoreCompleted, kPurchaseRestoreFailed };

typedef struct {
	int type;
	const char *productId;
	double price;
	const char *currency;
	int errorCode;
	const char *data;
} InAppPurchaseEvent;

typedef struct {
	const char *productId;
	const char *title;
	const char *description;
	double price;
	const char *currency;
} InAppPurchaseProduct;

typedef void (*ClosedCallback)(pn_bool cancelled, void *param);
typedef void (*InAppPurchaseEventHandler)(InAppPurchaseEvent evt, void *param);
typedef void (*ProductsRequestCallback)(const InAppPurchaseProduct *products, unsigned size, pn_bool result, void *param);
typedef int (*ShouldAddStorePaymentHandler)(void *payment, void *param);

typedef struct {
	void (*initialize)(void);
	void (*setInAppPurchaseEventHandler)(InAppPurchaseEventHandler handler, void *param);
	void (*setPromotingInAppPurchaseHandler)(ShouldAddStorePaymentHandler handler, void *param);
	pn_bool (*continuePromotedInAppPurchaseTransaction)(void *payment);
	pn_bool (*isFullGameUnlocked)(void);
	int (*getNumberOfFreeLevels)(void);
	void (*restorePurchases)(void);
	pn_bool (*showPayWall)(void *extraParams, int numParams, ClosedCallback callback, void *callbackParam, int *errorCode);
	pn_bool (*setAppPurchasedPreviously)(const char *purchaseId);
	pn_bool (*getInAppPurchaseProducts)(ProductsRequestCallback callback, void *callbackParam, int *errorCode);
	pn_bool (*startPurchaseRequest)(const char *purchaseId);
} VendingFuncs;

static pn_bool fullGameUnlocked;
static InAppPurchaseEventHandler eventHandler;
static void *eventHandlerParam;
static ShouldAddStorePaymentHandler promotingHandler;
static void *promotingHandlerParam;

static void sendEvent(int type, const char *productId, int errorCode)
{
	if (!eventHandler)
		return;
	InAppPurchaseEvent evt = { type, productId ? productId : "", 0.0, "", errorCode, "" };
	eventHandler(evt, eventHandlerParam);
}

static void initialize(void)
{
}

static void setInAppPurchaseEventHandler(InAppPurchaseEventHandler handler, void *param)
{
	eventHandler = handler;
	eventHandlerParam = param;
}

/* No store promotes a purchase, so the handler is kept and never asked. */
static void setPromotingInAppPurchaseHandler(ShouldAddStorePaymentHandler handler, void *param)
{
	promotingHandler = handler;
	promotingHandlerParam = param;
}

static pn_bool continuePromotedInAppPurchaseTransaction(void *payment)
{
	return 0;
}

static pn_bool isFullGameUnlocked(void)
{
	return fullGameUnlocked;
}

static int getNumberOfFreeLevels(void)
{
	return NUMBER_OF_FREE_LEVELS;
}

/* Nothing was bought, so the restore completes with no product restored. */
static void restorePurchases(void)
{
	sendEvent(kPurchaseRestoreCompleted, NULL, kErrorNone);
}

/* The paywall is "shown" and closed at once by a user who buys nothing. */
static pn_bool showPayWall(void *extraParams, int numParams, ClosedCallback callback, void *callbackParam, int *errorCode)
{
	if (errorCode)
		*errorCode = kErrorNone;
	if (callback)
		callback(1, callbackParam);
	return 1;
}

/* A purchase cannot be confirmed without a store, so an earlier one is not taken on trust. */
static pn_bool setAppPurchasedPreviously(const char *purchaseId)
{
	return 0;
}

static pn_bool getInAppPurchaseProducts(ProductsRequestCallback callback, void *callbackParam, int *errorCode)
{
	if (errorCode)
		*errorCode = kErrorStoreUnavailable;
	return 0;
}

static pn_bool startPurchaseRequest(const char *purchaseId)
{
	sendEvent(kPurchaseFailed, purchaseId, kErrorStoreUnavailable);
	return 0;
}

static const VendingFuncs functions = {
	initialize,
	setInAppPurchaseEventHandler,
	setPromotingInAppPurchaseHandler,
	continuePromotedInAppPurchaseTransaction,
	isFullGameUnlocked,
	getNumberOfFreeLevels,
	restorePurchases,
	showPayWall,
	setAppPurchasedPreviously,
	getInAppPurchaseProducts,
	startPurchaseRequest
};

PN_EXPORT const VendingFuncs *Vending_Functions(void)
{
	return &functions;
}

/* For tests only: marks the full game bought (or not). */
PN_EXPORT void PellaNoTest_setFullGameUnlocked(pn_bool unlocked)
{
	fullGameUnlocked = unlocked ? 1 : 0;
}

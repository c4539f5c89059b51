/*
 * Wraps the in-app purchase functions that native code exports. Vending loads its function table
 * once, and each public method forwards to one entry. The short overloads fill in a null callback,
 * an IntPtr.Zero context and an error code of -1. Purchase outcomes arrive through the handler
 * registered with setInAppPurchaseEventHandler. The paywall and product-list calls report back
 * through the callbacks passed to them.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace obrario
{
	/// <summary>
	/// Also the parameter type of InAppPurchaseEventHandler, which native code calls, so its field
	/// layout is part of that contract.
	/// </summary>
	public struct InAppPurchaseEvent
	{
		public enum EventType
		{
			kPurchaseStarted,
			kPurchaseSucceeded,
			kPurchaseFailed,
			kPurchaseProductRestored,
			kPurchaseRestoreCompleted,
			kPurchaseRestoreFailed,
		};

		public EventType type;
		public string productId;
		public double price;
		public string currency;
		public int errorCode;
		string _data;

		/// <summary>
		/// errorCode defaults to 0, and this form sets _data to an empty string.
		/// </summary>
		public InAppPurchaseEvent(EventType t, string i, double p, string c, int e = 0)
		{
			type = t;
			productId = i;
			price = p;
			currency = c;
			errorCode = e;
			_data = string.Empty;
		}

		/// <summary>
		/// Same as the constructor above, except that d is stored as _data.
		/// </summary>
		public InAppPurchaseEvent( EventType t, string i, double p, string c, string d, int e = 0 )
		{
			type = t;
			productId = i;
			price = p;
			currency = c;
			errorCode = e;
			_data = d;
		}
	}

	public static class Vending
	{
		/// <summary>
		/// Native code invokes these callbacks. Vending stores no delegate, so the caller must keep
		/// each instance referenced for as long as native code may call it.
		/// </summary>
		public delegate void ClosedCallbackDelegate( bool cancelled, [MarshalAs( UnmanagedType.SysInt )]IntPtr param );
		public delegate void InAppPurchaseEventHandler( InAppPurchaseEvent evt, [MarshalAs( UnmanagedType.SysInt )]IntPtr param );
		public delegate void InAppPurchaseProductsRequestCallbackDelegate( [MarshalAs( UnmanagedType.LPArray )]InAppPurchaseProduct[] products, uint size, bool result, [MarshalAs( UnmanagedType.SysInt )]IntPtr param );
		public delegate int InAppPurchaseShouldAddStorePaymentHandler( IntPtr payment, [MarshalAs( UnmanagedType.SysInt )]IntPtr param );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CInitialize();

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CSetInAppPurchaseEventHandler( InAppPurchaseEventHandler handler, IntPtr param );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CSetPromotingInAppPurchaseHandler( InAppPurchaseShouldAddStorePaymentHandler handler, IntPtr param );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CContinuePromotedInAppPurchaseTransaction( IntPtr payment );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CIsFullGameUnlocked();

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate int CGetNumberOfFreeLevels();

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CRestorePurchases();

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CShowPayWal( IntPtr extraParams, int numParams, ClosedCallbackDelegate callback, IntPtr callbackParam, ref int errorCode );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CSetAppPurchasedPreviously( string purchaseId );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CGetInAppPurchaseProducts( InAppPurchaseProductsRequestCallbackDelegate callback, IntPtr callbackParam, ref int errorCode );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CStartPurchaseRequest( string purchaseId );

		/// <summary>
		/// The entries must match the order of the native table. Inserting or reordering a field
		/// shifts every later delegate onto the wrong native function.
		/// </summary>
		private struct CVendingFuncs
		{
			public CInitialize initialize;
			public CSetInAppPurchaseEventHandler setInAppPurchaseEventHandler;
			public CSetPromotingInAppPurchaseHandler setPromotingInAppPurchaseHandler;
			public CContinuePromotedInAppPurchaseTransaction continuePromotedInAppPurchaseTransaction;
			public CIsFullGameUnlocked isFullGameUnlocked;
			public CGetNumberOfFreeLevels getNumberOfFreeLevels;
			public CRestorePurchases restorePurchases;
			public CShowPayWal showPayWall;
			public CSetAppPurchasedPreviously setAppPurchasedPreviously;
			public CGetInAppPurchaseProducts getInAppPurchaseProducts;
			public CStartPurchaseRequest startPurchaseRequest;
		};
		/// <summary>
		/// The static initializer runs on first use of Vending. It calls Vending_Functions and
		/// converts each pointer into its delegate.
		/// </summary>
		private static CVendingFuncs VendingFuncs = (CVendingFuncs)Marshal.PtrToStructure( Vending_Functions(), typeof( CVendingFuncs ) );

		[DllImport( "__Internal" )]
		private static extern IntPtr Vending_Functions();

		public static void initialize()
		{
			VendingFuncs.initialize();
		}

		public static void setInAppPurchaseEventHandler( InAppPurchaseEventHandler iapEvtHandler, IntPtr param )
		{
			VendingFuncs.setInAppPurchaseEventHandler( iapEvtHandler, param );
		}

		public static bool isFullGameUnlocked()
		{
			return VendingFuncs.isFullGameUnlocked();
		}

		public static int getNumberOfFreeLevels()
		{
			return VendingFuncs.getNumberOfFreeLevels();
		}

		public static void restorePurchases()
		{
			VendingFuncs.restorePurchases();
		}

		public static bool showPayWall()
		{
			// Starts at -1 and is discarded after the call.
			int errorCode = -1;

			return showPayWall( null, IntPtr.Zero, ref errorCode );
		}

		public static bool showPayWall( ClosedCallbackDelegate callback, IntPtr callbackParam )
		{
			int errorCode = -1;

			return showPayWall( callback, callbackParam, ref errorCode );
		}

		public static bool showPayWall( ClosedCallbackDelegate callback, IntPtr callbackParam, ref int errorCode )
		{
			// No extra parameters are sent: the pointer is null and the count is 0.
			return VendingFuncs.showPayWall( IntPtr.Zero, 0, callback, callbackParam, ref errorCode );
		}

		public static void setAppPurchasedPreviously( string productId )
		{
			VendingFuncs.setAppPurchasedPreviously( productId );
		}

		public static bool getInAppPurchaseProducts( InAppPurchaseProductsRequestCallbackDelegate callback, IntPtr callbackParam )
		{
			int errorCode = -1;

			return getInAppPurchaseProducts( callback, callbackParam, ref errorCode );
		}

		public static bool getInAppPurchaseProducts( InAppPurchaseProductsRequestCallbackDelegate callback, IntPtr callbackParam, ref int errorCode )
		{
			return VendingFuncs.getInAppPurchaseProducts( callback, callbackParam, ref errorCode );
		}

		public static bool startPurchaseRequest( string purchaseId )
		{
			return VendingFuncs.startPurchaseRequest( purchaseId );
		}

		public static void setPromotingInAppPurchaseHandler( InAppPurchaseShouldAddStorePaymentHandler handler, IntPtr param )
		{
			VendingFuncs.setPromotingInAppPurchaseHandler( handler, param );
		}

		public static void continuePromotedInAppPurchaseTransaction( IntPtr paymentId )
		{
			VendingFuncs.continuePromotedInAppPurchaseTransaction( paymentId );
		}
	}
} // namespace Obrario

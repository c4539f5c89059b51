/*
 * Asks native code whether to show a promotion at a given point in the game. enforce copies a
 * PromotionEvent into a flat struct in unmanaged memory. It then passes that pointer, an optional
 * closed callback and its context value through a function table fetched once from native code.
 * The shorter overloads supply a null callback and a local error code that starts at -1.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace obrario
{
	public static class Promotion
	{
		public delegate void ClosedCallbackDelegate( [MarshalAs( UnmanagedType.SysInt )]IntPtr param );

		/// <summary>
		/// Native code reads this layout, so the field order and types must stay as they are. Enums
		/// are sent as their int values.
		/// </summary>
		private struct CPromotionEvent
		{
			public uint levelChapter;
			public uint levelNumber;
			public int levelType;
			public int type;
			public int status;
		};

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CEnforce( IntPtr pEvent, ClosedCallbackDelegate callback, IntPtr callbackParam, ref int errorCode );

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CInitialize();

		private struct CPromotionFuncs
		{
			public CInitialize initialize;
			public CEnforce enforce;
		};
		/// <summary>
		/// Loaded the first time the class is used. The entries must follow the order of the native
		/// table.
		/// </summary>
		private static CPromotionFuncs PromotionFuncs = (CPromotionFuncs)Marshal.PtrToStructure( Promotion_Functions(), typeof( CPromotionFuncs ) );

		[DllImport( "__Internal" )]
		private static extern IntPtr Promotion_Functions();

		public static void initialize()
		{
			PromotionFuncs.initialize();
		}

		public static bool enforce( PromotionEvent evt )
		{
			// Starts at -1. This overload discards whatever native code writes back.
			int errorCode = -1;

			return enforce( evt, null, IntPtr.Zero, ref errorCode );
		}

		public static bool enforce( PromotionEvent evt, ClosedCallbackDelegate callback, IntPtr callbackParam )
		{
			int errorCode = -1;

			return enforce( evt, callback, callbackParam, ref errorCode );
		}

		public static bool enforce( PromotionEvent evt, ClosedCallbackDelegate callback, IntPtr callbackParam, ref int errorCode )
		{
			CPromotionEvent pEvent;

			// Chapter and number are cast to uint, so a negative value wraps. For example, -1
			// becomes 4294967295.
			pEvent.levelChapter = (uint)evt.level.chapter;
			pEvent.levelNumber = (uint)evt.level.number;
			pEvent.levelType = (int)evt.level.type;
			pEvent.type = (int)evt.type;
			pEvent.status = (int)evt.status;

			IntPtr ptr = Marshal.AllocHGlobal( Marshal.SizeOf( pEvent ) );
			// Passes false because the freshly allocated block holds no earlier structure to
			// release.
			Marshal.StructureToPtr( pEvent, ptr, false );

			return PromotionFuncs.enforce( ptr, callback, callbackParam, ref errorCode ) ;
		}
	}
} // namespace obrario

/*
 * Sends analytics events to native code. A native function returns a table of function pointers,
 * and that table is marshalled once into a struct of delegates. Each trackEvent overload leads to
 * the name-plus-array form, which passes the parameter count as a separate argument.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace obrario
{
	public static class AppEventTracker
	{
		public static void initialize()
		{
			AppEventTrackerFuncs.initialize();
		}

		public static void trackEvent( AppEvent evt )
		{
			trackEvent( evt.name, evt.parameters );
		}

		public static void trackEvent( string name )
		{
			EventParam[] parameters = new EventParam[0];
			trackEvent( name, parameters );
		}

		public static void trackEvent( string name, EventParam evtParam )
		{
			EventParam[] parameters = new EventParam[] { evtParam };
			trackEvent( name, parameters );
		}

		public static void trackEvent( string name, EventParam[] evtParams )
		{
			// The native side gets no array length from the marshaller, so the count is passed
			// explicitly. A null array throws here, before any native call is made.
			AppEventTrackerFuncs.trackEvent( name, (uint)evtParams.Length, evtParams );
		}

		// API
		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate bool CInitialize();

		[UnmanagedFunctionPointerAttribute( CallingConvention.StdCall )]
		private delegate void CTrackEvent( string name, uint nParams, EventParam[] parameters );

		private struct CAppEventTrackerFuncs
		{
			public CInitialize initialize;
			public CTrackEvent trackEvent;
		};
		/// <summary>
		/// Filled the first time the class is used. The delegate fields must stay in the same order
		/// as the entries in the native table, or each one binds to the wrong function.
		/// </summary>
		private static CAppEventTrackerFuncs AppEventTrackerFuncs = (CAppEventTrackerFuncs)Marshal.PtrToStructure( AppEventTracker_Functions(), typeof( CAppEventTrackerFuncs ) );

		// Glue code
		[DllImport( "__Internal" )]
		private static extern IntPtr AppEventTracker_Functions();
	}
} // namespace Obrario

/*
 * Entry point for the native SDK. sdkInitialize registers an optional global-id listener first,
 * then initializes the event tracker, promotion and vending modules in that order. The logging and
 * global-id callbacks are handed to native code as function pointers, and each delegate is also
 * kept in a static field. The version fields only feed the formatted version strings.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace obrario
{
	public static class PellaNoSdk
	{
		public static int VersionMajor = 3;
		public static int VersionMinor = 5;
		public static int VersionPatch = 0;
		public static int VersionBuild = 10;
		public static string VersionBranch = "dist";

		public static void sdkInitialize( GlobalIdListener listener )
		{
			// A null listener skips registration here and does not clear one registered earlier.
			if (listener != null)
			{
				setGlobalIdListener( listener );
			}

			AppEventTracker.initialize();
			Promotion.initialize();
			Vending.initialize();
		}

		/// <summary>
		/// Both parameters have defaults, so a bare call sets kLogLevelNone and clears the stored
		/// listener.
		/// </summary>
		public static void setLogLevel( LogLevel logLevel = LogLevel.kLogLevelNone , LoggerListener listener = null )
		{
			// The static reference keeps the delegate reachable while native code holds its
			// pointer. An unreferenced delegate can be collected, and its pointer then becomes
			// invalid.
			s_loggerListener = listener;
			PellaNoSdk_setLogLevel( (int)logLevel, listener );
		}

		public static string toHumanReadable( ErrorCode errorCode )
		{
			return Types_toHumanReadable( (int)errorCode );
		}

		public delegate void GlobalIdListener( string globalId, IntPtr param );

		private static GlobalIdListener s_globalIdListener;

		public static void setGlobalIdListener( GlobalIdListener listener )
		{
			// Follows the same lifetime rule as the logger. IntPtr.Zero is passed as the native
			// context value.
			s_globalIdListener = listener;
			PellaNoSdk_setGlobalIdListener( listener, IntPtr.Zero );
		}

		public delegate bool LoggerListener( int logLevel, string tag, string msg );

		private static LoggerListener s_loggerListener;

		[DllImport( "__Internal" )]
		private static extern void PellaNoSdk_setLogLevel( int logLevel, [MarshalAs( UnmanagedType.FunctionPtr )]LoggerListener listener );

		[DllImport( "__Internal" )]
		private static extern void PellaNoSdk_enableLogLevel();

		[DllImport( "__Internal" )]
		private static extern void PellaNoSdk_setGlobalIdListener( [MarshalAs( UnmanagedType.FunctionPtr )]GlobalIdListener listener, IntPtr param );

		[DllImport( "__Internal" )]
		private static extern string Types_toHumanReadable( int errorCode );

		public static void enableDebugMode()
		{
			PellaNoSdk_enableLogLevel();
		}

		public static string GetVersionString()
		{
			// Leaves out the build number and branch, giving "3.5.0" with the current fields. The
			// verbose form adds the build.
			return string.Format( "{0}.{1}.{2}", VersionMajor, VersionMinor, VersionPatch );
		}

		public static string GetVersionVerboseString()
		{
			return string.Format( "PellaNo SDK v{0}.{1}.{2} (build {3})", VersionMajor, VersionMinor, VersionPatch, VersionBuild );
		}
	}
} // namespace Obrario

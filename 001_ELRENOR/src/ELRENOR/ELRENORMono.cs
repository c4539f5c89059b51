/*
 * Base MonoBehaviour giving subclasses a timestamped debug log, a lazily cached transform, and a
 * Start coroutine that waits for the overridable Init coroutine before finishing.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace ELRENOR
{
	[HelpURL("https://wiki.example/pages/viewpage.action?pageId=18324523")]
	public abstract class ELRENORMono : MonoBehaviour
	{
		Transform _transformCached;
		/// <summary>
		/// Log that only work in DEBUG
		/// </summary>
		/// <param name="message"></param>
		/// <param name="logType"></param>
		[Conditional("DEBUG")]
		public static void Log(string message, LogType logType = LogType.Log)
		{
			// Calls are compiled out unless DEBUG is defined, and each message gets a gray local
			// timestamp prefix.
			message = System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt").InColor(Color.gray) + " " + message;
			UnityEngine.Debug.unityLogger.Log(logType, message);
		}

		public Transform transformCached
		{
			get
			{
				if (!_transformCached)
				{
					_transformCached = transform;
				}
				return _transformCached;
			}
		}

		IEnumerator Start()
		{
			// Start finishes only after the Init coroutine completes, and the default Init ends at
			// once.
			yield return Init();
		}

		public virtual IEnumerator Init()
		{
			yield break;
		}

		public virtual void SanityCheck()
		{

		}
	}
}

using System;
using System.Collections;
using System.Reflection;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: each starts on an empty engine, with its own PlayerPrefs folder, and leaves none behind.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Host.LogToConsole = false;
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Host.Reset();
        }

        /// <summary>The game's AdsManager throws once in Awake, for AdMobData holds no ad ids; nothing else may throw.</summary>
        protected static void AssertNoExceptionButTheAdEngines()
        {
            Assert.All(Host.Exceptions, e => Assert.Equal("Unexpected platform!", e.Message));
        }

        public virtual void Dispose()
        {
            Host.Reset();
            // The game's events are static: listeners left by objects of this test (some never unregister) go with it.
            var listeners = typeof(UnityEngine.Events.UnityEventBase).GetField("m_Listeners", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var field in typeof(ELRENOR.EventHolder).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.GetValue(ELRENOR.GameEventSystem.Events) is UnityEngine.Events.UnityEventBase e)
                    ((IList)listeners.GetValue(e)).Clear();
            try { Directory.Delete(Host.PersistentDataPath, true); } catch (IOException) { }
        }
    }
}

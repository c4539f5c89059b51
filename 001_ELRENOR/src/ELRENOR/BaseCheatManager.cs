using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// The cheat menu: every static method marked with CheatFunction, by category, as buttons drawn
    /// while Show is set. A cheat with parameters first has its arguments picked through the
    /// CallBuilder that GetBuilder gives. F1 shows or hides the menu while keysActive is set. Only a
    /// development build (Debug.isDebugBuild) has the menu and runs cheats.
    /// </summary>
    public class BaseCheatManager : MonoBehaviour
    {
        /// <summary>
        /// Off while the player types somewhere else, so typing never opens the menu.
        /// </summary>
        public static bool keysActive = true;

        static readonly Vector2 buttonSize = new Vector2(300, 40);
        static List<CheatInfo> cheats;

        CallBuilder builder;

        public bool Show { get; set; }

        /// <summary>
        /// Every cheat of the game, by declaring type and method order.
        /// </summary>
        static List<CheatInfo> Cheats
        {
            get
            {
                if (cheats == null)
                {
                    cheats = new List<CheatInfo>();
                    foreach (Type type in typeof(BaseCheatManager).Assembly.GetTypes())
                    {
                        foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            var attribute = method.GetCustomAttribute<CheatFunctionAttribute>();
                            if (attribute != null)
                            {
                                cheats.Add(new CheatInfo(method, attribute));
                            }
                        }
                    }
                }
                return cheats;
            }
        }

        public static bool Button(GUIContent content, Vector2 size)
        {
            return GUILayout.Button(content, GUILayout.Width(size.x), GUILayout.Height(size.y));
        }

        protected virtual bool ShouldShowCategory(CheatCategory category)
        {
            return true;
        }

        protected virtual CallBuilder GetBuilder(CheatInfo cheatInfo)
        {
            return new CallBuilder(cheatInfo);
        }

        /// <summary>
        /// Runs the cheat of that method name, or shows the menu to pick its arguments first.
        /// </summary>
        public void StartCheat(string methodName)
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }
            CheatInfo cheat = Cheats.FirstOrDefault(c => c.Name == methodName);
            if (cheat == null)
            {
                Debug.LogError("No cheat named " + methodName);
                return;
            }
            StartCheat(cheat);
        }

        void StartCheat(CheatInfo cheat)
        {
            builder = GetBuilder(cheat);
            if (builder.IsComplete)
            {
                Run();
            }
            else
            {
                Show = true;
            }
        }

        void Run()
        {
            CheatInfo cheat = builder.info;
            object[] arguments = builder.Arguments;
            builder = null;

            cheat.method.Invoke(null, arguments);
            if (cheat.attribute.closeMenu)
            {
                Show = false;
            }
        }

        void Update()
        {
            if (Debug.isDebugBuild && keysActive && Input.GetKeyDown(KeyCode.F1))
            {
                Show = !Show;
            }
        }

        void OnGUI()
        {
            GUILayout.BeginVertical();
            CheatMessages.Draw();
            if (Show && Debug.isDebugBuild)
            {
                if (builder != null)
                {
                    if (builder.DrawNextParameter(buttonSize) || Button(new GUIContent("Cancel"), buttonSize))
                    {
                        builder = null;
                    }
                    else if (builder.IsComplete)
                    {
                        Run();
                    }
                }
                else
                {
                    DrawMenu();
                }
            }
            GUILayout.EndVertical();
        }

        void DrawMenu()
        {
            foreach (CheatCategory category in Enum.GetValues(typeof(CheatCategory)))
            {
                if (!ShouldShowCategory(category))
                {
                    continue;
                }

                GUILayout.Label(category.ToString());
                foreach (CheatInfo cheat in Cheats)
                {
                    if (cheat.attribute.category == category && Button(new GUIContent(cheat.DisplayName), buttonSize))
                    {
                        StartCheat(cheat);
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Gathers the arguments of a cheat one at a time, each picked on screen, until the call can
    /// be made.
    /// </summary>
    public class CallBuilder
    {
        public readonly CheatInfo info;
        protected readonly List<object> buildParameters = new List<object>();
        string typedValue = string.Empty;

        public CallBuilder(CheatInfo info)
        {
            this.info = info;
        }

        public bool IsComplete
        {
            get { return buildParameters.Count >= info.Parameters.Length; }
        }

        public object[] Arguments
        {
            get { return buildParameters.ToArray(); }
        }

        /// <summary>
        /// Draws the picker of the next argument. Returns true when the call has to be given up.
        /// </summary>
        public bool DrawNextParameter(Vector2 size)
        {
            ParameterInfo parameter = info.Parameters[buildParameters.Count];
            GUILayout.Label(info.Name + " : " + parameter.Name + " (" + parameter.ParameterType.Name + ")");
            return GetParameterOfType(parameter.ParameterType, size, parameter.Name);
        }

        /// <summary>
        /// Draws a picker for one argument of paramType; a pick adds the value to buildParameters.
        /// Bools and enums get a button for each value, numbers and strings a field and an OK
        /// button. Returns true when there is no picker for the type.
        /// </summary>
        protected virtual bool GetParameterOfType(Type paramType, Vector2 size, string name)
        {
            if (paramType == typeof(bool))
            {
                if (BaseCheatManager.Button(new GUIContent("True"), size))
                {
                    buildParameters.Add(true);
                }
                if (BaseCheatManager.Button(new GUIContent("False"), size))
                {
                    buildParameters.Add(false);
                }
                return false;
            }

            if (paramType.IsEnum)
            {
                foreach (object value in Enum.GetValues(paramType))
                {
                    if (BaseCheatManager.Button(new GUIContent(value.ToString()), size))
                    {
                        buildParameters.Add(value);
                    }
                }
                return false;
            }

            if (paramType == typeof(int) || paramType == typeof(float) || paramType == typeof(string))
            {
                typedValue = GUILayout.TextField(typedValue);
                if (BaseCheatManager.Button(new GUIContent("OK"), size))
                {
                    object value;
                    if (TryParse(typedValue, paramType, out value))
                    {
                        buildParameters.Add(value);
                        typedValue = string.Empty;
                    }
                }
                return false;
            }

            Debug.LogError("Cheat " + info.Name + ": no picker for " + name + " of type " + paramType.Name);
            return true;
        }

        static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                value = text;
                return true;
            }
            if (type == typeof(int))
            {
                int i;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    value = i;
                    return true;
                }
                return false;
            }
            float f;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                value = f;
                return true;
            }
            return false;
        }
    }
}

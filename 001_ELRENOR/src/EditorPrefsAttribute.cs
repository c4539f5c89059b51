using System;

/// <summary>
/// Marks a static debug field whose value the editor keeps in its preferences.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EditorPrefsAttribute : Attribute
{
}

using System;

/// <summary>
/// Runs an action on every active object of type T in the loaded scenes.
/// </summary>
public static class ForEach<T> where T : UnityEngine.Object
{
    public static void Do(Action<T> action)
    {
        T[] objects = UnityEngine.Object.FindObjectsOfType<T>();
        for (int i = 0; i < objects.Length; i++)
        {
            action(objects[i]);
        }
    }
}

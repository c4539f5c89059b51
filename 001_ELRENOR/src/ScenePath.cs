using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A scene saved by its path, so that a list of scenes can be serialized. Two ScenePaths with the
/// same path are equal, which is what Composition's - operator relies on.
/// </summary>
[Serializable]
public class ScenePath
{
    public string path;

    /// <summary>
    /// Starts loading the scene; the returned operation tells when it is done.
    /// </summary>
    public AsyncOperation Load(LoadSceneMode mode)
    {
        return SceneManager.LoadSceneAsync(path, mode);
    }

    public override bool Equals(object obj)
    {
        ScenePath other = obj as ScenePath;
        return other != null && other.path == path;
    }

    public override int GetHashCode()
    {
        return path == null ? 0 : path.GetHashCode();
    }

    public override string ToString()
    {
        return path;
    }
}

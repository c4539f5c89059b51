using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

[Serializable]
public class Composition
{
    //======================================================================
    //===================== VARIABLES ======================================
    //======================================================================

    // Needed to serialize a list of paths, not a list of scenes
    [SerializeField] public List<ScenePath> scenePaths;
    internal List<string> asynchLoadedScenes = new List<string>();
    
    //======================================================================
    //===================== PUBLIC FUNCTIONS ===============================
    //======================================================================

    /// <summary>
    ///   Count the amount of scene in the composition
    /// </summary>
    /// <returns>Amount of scene in the composition</returns>
    public int Count()
    {
        return scenePaths.Count;
    }
    
     /// <summary>
     /// Treats a null list as empty, unlike Count, which would throw on it.
     /// </summary>
     public bool IsEmpty()
    {
        return scenePaths == null || scenePaths.Count == 0;
    }

    /// <summary>
    ///   Concatenate two Compositions by concatenating their scenes
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>A new Composition whose scenes are A.scenes and B.scenes concatenated</returns>
    public static Composition operator +(Composition a, Composition b)
    {
        List<ScenePath> scenes = new List<ScenePath>();
        if (a.scenePaths != null)
        {
            scenes.AddRange(a.scenePaths);
        }

        if (b.scenePaths != null)
        {
            scenes.AddRange(b.scenePaths);
        }
        
        return new Composition(scenes.ToArray());
    }
    
    public void AddSceneAtIndex(int index, Scene scene)
    {
        // The index follows List.Insert rules and must be from 0 to Count.
        scenePaths.Insert(index, new ScenePath { path = scene.path });
    }

    /// <summary>
    ///   Remove common scenes and return the scene list that a is missing (A-B)
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns>A new Composition based on the scenes in A that aren't in B</returns>
    public static Composition operator -(Composition a, Composition b)
    {
        var res = new List<ScenePath>(a.scenePaths);

        int i = res.Count;

        // Walks backwards so RemoveAt never shifts an element that has not been checked yet. Every
        // equal copy of a scene in A is removed, and B must have a non-null list.
        while (--i >= 0)
        {
            if (b.scenePaths.Contains(res[i]))
            {
                res.RemoveAt(i);
            }
        }

        // The result list is freshly built here, so handing it over without a second copy is
        // enough.
        return new Composition(res, false);
    }

    public Composition(Composition source, bool cloneList)
        : this(source.scenePaths, cloneList)
    {
    }

    /// <summary>
    ///   Loads additional scenes without unloading existing ones (the previous composition we used
    ///   to call Additive)
    /// </summary>
    /// <returns>Enumeration of loading operations</returns>
    public IEnumerator LoadAdditional()
    {
        LoadSceneMode mode = LoadSceneMode.Additive;
        for (int i = 0; i < scenePaths.Count; ++i)
        {
            ScenePath scenePath = scenePaths[i];
            Scene scene = SceneManager.GetSceneByPath(scenePath.path);
            // Skips scenes that are already open, so calling this twice does not load duplicates.
            if (scene.isLoaded) continue;
            yield return scenePath.Load(mode);
        }
    }

    private static int loadCount = 0;

    /// <summary>
    ///   Load the scenes of a composition and remove the loaded ones first.
    /// </summary>
    /// <param name="levelName">The name of composition that is going to be loaded</param>
    /// <returns>Enumeration of loading operations</returns>
    public IEnumerator Load(string levelName)
    {
        List<AsyncOperation> ops = new List<AsyncOperation>(scenePaths.Count);

        // This creates a new scene that will be our empty one. It is auto-closed since it will no
        // longer be the empty scene if a composition scene is not unloaded, instead regular unity
        // scenes are still yours to deal with.
        var emptyScene = SceneManager.CreateScene(levelName + ++loadCount);
        // Goes from the last index down because each unload shrinks sceneCount. The new empty
        // scene stays, so at least one scene is always loaded.
        for (int sceneIndex = SceneManager.sceneCount - 1; sceneIndex >= 0; --sceneIndex)
        {
            Scene scene = SceneManager.GetSceneAt(sceneIndex);
            if (scene == emptyScene)
                continue;
            yield return SceneManager.UnloadSceneAsync(scene);
        }

        // Runs only after every unload has finished, so assets used only by the old scenes can be
        // released before the new ones load.
        yield return Resources.UnloadUnusedAssets();

        LoadSceneMode mode = LoadSceneMode.Additive;
        for (int i = 0; i < scenePaths.Count; ++i)
        {
            var op = scenePaths[i].Load(mode);
            // Holding activation back lets all scenes load in parallel, and none of them wakes up
            // before the others are ready.
            op.allowSceneActivation = false;
            ops.Add(op);
        }

        // Unity stops progress at 0.9 while activation is held back, so 0.9 means fully loaded and
        // waiting.
        while (ops.Any(op => op.progress < 0.9f))
        {
            yield return null;
        }

        // Scenes are activated one at a time in list order, and each waits until it is done, so
        // earlier scenes are live before later ones awake.
        for (int i = 0; i < ops.Count; i++)
        {
            var op = ops[i];
            op.allowSceneActivation = true;
            while (!op.isDone)
            {
                yield return null;
            }
        }
    }

    public override string ToString()
    {
        string res = "Composition " + scenePaths.Count + " scenes = {";
        for (int i = 0; i < scenePaths.Count; ++i)
        {
            if (i > 0)
            {
                res += ", ";
            }

            res += scenePaths[i].ToString();
        }

        res += "}";

        return res;
    }
    /// <summary>
    /// Starts the loads and does not wait for them. The list is cleared here, but nothing in this
    /// method adds to it.
    /// </summary>
    public void LoadScenesAsynch()
    {
        asynchLoadedScenes.Clear();
        
        foreach (ScenePath scenePath in scenePaths)
        {
            scenePath.Load(LoadSceneMode.Additive);
        }
    }

    public void UnloadScenesAsynch()
    {
        foreach (ScenePath scenePath in scenePaths)
        {
            if (SceneManager.GetSceneByPath(scenePath.path).isLoaded)
            {
                SceneManager.UnloadSceneAsync(scenePath.path);
            }
        }
    }
    
    public Composition Validate(string name)
    {
        return this;
    }

    //======================================================================
    //===================== PRIVATE FUNCTIONS ==============================
    //======================================================================
    public Composition(ScenePath[] paths)
    {
        scenePaths = new List<ScenePath>(paths);
    }

    public Composition(List<ScenePath> paths, bool cloneList)
    {
        scenePaths = cloneList
            ? new List<ScenePath>(paths)
            : paths;
    }

    public Composition()
    {
        scenePaths = new List<ScenePath>();
    }

    public Composition(ScenePath theScenePath)
    {
        scenePaths = new List<ScenePath>();
        scenePaths.Add(theScenePath);
    }
}

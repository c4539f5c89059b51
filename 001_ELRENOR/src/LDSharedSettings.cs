/*
 * Holds shared level-design settings in one singleton asset: grid snapping and drawing, a prefab
 * palette, timeline dialog colours, navmesh editor colours and preview options.
 */
using UnityEngine;
using ELRENOR;

public class LDSharedSettings : ScriptableObjectSingleton<LDSharedSettings>
{
    public enum ePauseAnimationMode
    {
        none,
        altKey,
        always
    }


    [Header("LD Mode")]
    public bool LDModeEnabled;

    [Header("Grid")]

    public bool linkXY = true;
    public Vector3 size;
    public bool x;
    public bool y;
    public bool z;
    public bool active;
    public LayerMask layersToSnapPosition;
    public LayerMask layersToSnapVertices;
    public bool draw = true;
    public Color color = Color.gray;
    public Color majorColor = Color.black;
    public int majorFactor = 4;
    public float gridZPos = -5f;
    public Material blockMaterial;
    public Material groundMaterial;

    [Header("Prefabs")]

    public GameObject[] availablePrefabs;

    public GameObject LDSceneHierachy;
    public GameObject LDEnvHierachy;

    /// <summary>
    /// Hidden in the inspector but still serialized; read and written through DefaultLayer.
    /// </summary>
    [HideInInspector, SerializeField] private int _defaultLayer;

    [Header("Timeline")]
    public timelineColor[] dialogColors;

    [Header("Navmesh editor")]
    public Color verticeColor = Color.cyan;

    [Header("Images")]
    public int spritePixelPerUnit = 128;

    [Header("Facial Expression Editor")]
    public Color previewBackgroundColor = Color.gray;
    public ePauseAnimationMode previewPauseAnimationMode;

    public int DefaultLayer { get { return _defaultLayer; } set { _defaultLayer = value; } }
    /// <summary>
    /// Snapping counts as active only when the flag is on and at least one axis is enabled. For
    /// example, active with x, y and z all false gives false.
    /// </summary>
    public bool IsActive { get { return active && (x || y || z); } }
    private bool altIsPressed;
}

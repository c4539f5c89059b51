/*
 * Start finds every MeshRenderer, SkinnedMeshRenderer and Animator in the scene, stores each
 * renderer's original shared material, and takes the post-processing profile from a Camera found
 * with FindObjectOfType. The UI callbacks then use those caches to flip environment and character
 * visibility, swap all renderers between one gray material and their originals, flip each
 * animator's enabled state and switch antialiasing. The width and height fields set a fullscreen
 * resolution at 16:9. Start must run before any toggle, because the toggles read the arrays it
 * fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterBenchmark : MonoBehaviour
{
    public GameObject environment, characters;
    private bool defaultMaterial;
    public Material grayMaterial;

    public MeshRenderer[] allMR;
    private Material[] allMRMaterials;
    public SkinnedMeshRenderer[] allSMR;
    private Material[] allSMRMaterials;

    public Animator[] allAnimators;

    private UnityEngine.PostProcessing.PostProcessingProfile PPP;
    public bool antiAliasing = true;

    public InputField inputWidth, inputHeight;
    int width = 1920;
    int height = 1080;
    public Vector2 screenSize = new Vector2(1920, 1080);

    void Start()
    {
        allMR = FindObjectsOfType<MeshRenderer>();
        allMRMaterials = new Material[allMR.Length];

        allSMR = FindObjectsOfType<SkinnedMeshRenderer>();
        allSMRMaterials = new Material[allSMR.Length];

        for (int i = 0; i < allMR.Length; i++)
        {
            allMRMaterials[i] = allMR[i].sharedMaterial;
        }
        for (int i = 0; i < allSMR.Length; i++)
        {
            allSMRMaterials[i] = allSMR[i].sharedMaterial;
        }

        allAnimators = FindObjectsOfType<Animator>();

        PPP = FindObjectOfType<Camera>().GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile;
    }

    public void ShowHideEnvironment()
    {
        environment.SetActive(!environment.activeSelf);
    }

    public void ShowHideCharacters()
    {
        characters.SetActive(!characters.activeSelf);
    }

    public void SwapMaterials()
    {
        // When true the gray material is showing; the cached arrays let the swap back restore each
        // renderer's own material by index.
        defaultMaterial = !defaultMaterial;
        for (int i = 0; i < allMR.Length; i++)
        {
            allMR[i].sharedMaterial = defaultMaterial ? grayMaterial : allMRMaterials[i];
        }
        for (int i = 0; i < allSMR.Length; i++)
        {
            allSMR[i].sharedMaterial = defaultMaterial ? grayMaterial : allSMRMaterials[i];
        }
    }

    public void EnableAnimators()
    {
        for (int i = 0; i < allAnimators.Length; i++)
        {
            allAnimators[i].enabled = !allAnimators[i].enabled;
        }
    }

    public void EnableAntiAliasing()
    {
        antiAliasing = !antiAliasing;
        PPP.antialiasing.enabled = antiAliasing;

    }

    public void SetScreenSizeFromWidth()
    {
        width = int.Parse(inputWidth.text);

        // Height follows width at 16:9 and is truncated: 1920 gives 1080, 1000 gives 562.
        // int.Parse throws if the field does not hold an integer.
        height = (int)(width * 9.0f/16.0f);
        inputHeight.text = height.ToString();

        SetScreen();
    }

    public void SetScreenSizeFromHeight()
    {
        height = int.Parse(inputHeight.text);

        width = (int)(height *16.0f/9.0f);
        inputWidth.text = width.ToString();

        SetScreen();
    }

    void SetScreen()
    {
        screenSize = new Vector2(width, height);
        Screen.SetResolution((int)screenSize.x, (int)screenSize.y, true);
    }
}

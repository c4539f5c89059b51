/*
 * Builds a character from ScriptableObject data: an Archetype holds body and head meshes with
 * materials, an eye offset, a child flag and per-slot Outfit arrays, and a palette holds eye
 * materials. The generator runs in edit mode, where each inspector change reaches OnValidate; it
 * clamps the indexes, then rescales the skeleton, places the eyes, swaps body and head, sets the
 * eye material and fills or hides each outfit slot, in that order. Ticking randomizeCharacter
 * rerolls the look once and clears the tick.
 */
using UnityEngine;

public class Archetype : ScriptableObject
{
    public Mesh body;
    public Material bodyMaterial;
    [Space(6)]
    public Mesh head;
    public Material headMaterial;
    [Space(6)]
    public Vector3 eyeOffset;

    public bool child;

    [Space(10)]
    public Outfit[] hats;
    public Outfit[] hair;
    public Outfit[] props;
    public Outfit[] ups, downs, shoes;
}

public class EyesColoursPalette : ScriptableObject
{
    public Material[] eyesColours;
}

public class Outfit : ScriptableObject
{
    public Mesh mesh;
    public Material material;
}

[ExecuteInEditMode]
public class CharacterGenerator : MonoBehaviour
{
    [Header("CHARACTER LOOK"), Space(10)]
    public int archetypeIndex = 0;
    public Archetype[] archetypes;
    [Space(6)]
    public int hatIndex;
    public int hairIndex;
    public int propIndex;
    public int upIndex, downIndex, shoesIndex;
    [Space(6)]
    public EyesColoursPalette eyesColoursPalette;
    public int eyesColourIndex;
    [Header("GAME OBJECTS"), Space(10)]
    public SkinnedMeshRenderer body;
    [Space(6)]
    public Transform headGroup;
    public SkinnedMeshRenderer head;
    public Transform eyeLeft;
    public Transform eyeRight;
    [Space(6)]
    public SkinnedMeshRenderer outfitHat;
    public SkinnedMeshRenderer outfitHair;
    public SkinnedMeshRenderer outfitProp;
    public SkinnedMeshRenderer outfitUp, outfitDown, outfitShoes;
    bool child;

    [Space(6)]
    public Transform skeletonRoot;
    public Transform headBone;

    [Header("MISC"), Space(10)]
    public bool randomizeCharacter;

    [Header("SKELETON"), Space(10)]
    [Range(0.9f, 1.1f)]
    public float skeletonScale = 1;
    /// <summary>
    /// Subtracted from skeletonScale for child archetypes, so a scale of 1 becomes 0.7.
    /// </summary>
    float childScaleOffset = 0.3f;

    void OnValidate()
    {
        // The clamp comes before the empty check: with no archetypes its upper bound is -1, so the
        // index becomes -1 and the return below fires before any array read.
        archetypeIndex = Mathf.Clamp(archetypeIndex, 0, archetypes.Length - 1);

        if (archetypes.Length == 0) return;
        // A null archetype also stops here, so the steps below read archetypes[archetypeIndex]
        // without checks of their own.
        if (!archetypes[archetypeIndex]) return;

        ClampIndexes();

        // Scale goes first because SetEyesPosition copies the head bone scale times the root scale
        // onto the head group.
        SetSkeletonScale();
        SetEyesPosition();
        SetCharacterBody();
        SetEyesColour();
        SetCharacterOutfit();


        if (randomizeCharacter)
        {
            RandomizeCharacter();
        }
    }

    void Update()
    {
        SetHeadGroupPosition();
    }

    void ClampIndexes()
    {
        if (eyesColoursPalette)
            eyesColourIndex = Mathf.Clamp(eyesColourIndex, 0, Mathf.Clamp(eyesColoursPalette.eyesColours.Length - 1, 0, 100));

        // In every slot -1 means no outfit; an empty slot array makes the upper bound -1 and
        // forces the index to -1.
        hatIndex    =   Mathf.Clamp(hatIndex,   -1, archetypes[archetypeIndex].hats.Length      - 1);
        hairIndex   =   Mathf.Clamp(hairIndex,  -1, archetypes[archetypeIndex].hair.Length      - 1);
        propIndex   =   Mathf.Clamp(propIndex,  -1, archetypes[archetypeIndex].props.Length     - 1);
        upIndex     =   Mathf.Clamp(upIndex,    -1, archetypes[archetypeIndex].ups.Length       - 1);
        downIndex   =   Mathf.Clamp(downIndex,  -1, archetypes[archetypeIndex].downs.Length     - 1);
        shoesIndex  =   Mathf.Clamp(shoesIndex, -1, archetypes[archetypeIndex].shoes.Length     - 1);
    }

    void SetSkeletonScale()
    {
        if (!skeletonRoot || !headBone) return;

        child = archetypes[archetypeIndex].child;
        // Example: skeletonScale 1 gives a root scale of 1 for adults and 0.7 for children.
        skeletonRoot.localScale = child ? Vector3.one * (skeletonScale - childScaleOffset) : Vector3.one * skeletonScale;

        // The root scale is uniform, so its x stands for all axes; a child at scale 1 gets a head
        // bone scale of 1/0.7, about 1.43.
        headBone.localScale = child ? Vector3.one / skeletonRoot.localScale.x : Vector3.one;
    }

    void SetEyesPosition()
    {
        SetHeadGroupPosition();

        if (!eyeLeft || !eyeRight) return;

        eyeLeft.localPosition = archetypes[archetypeIndex].eyeOffset;
        // Mirrors across local X: an offset of (0.03, 0.1, 0) puts the right eye at (-0.03, 0.1,
        // 0).
        eyeRight.localPosition = Vector3.Scale(archetypes[archetypeIndex].eyeOffset, new Vector3(-1, 1, 1));

    }

    void SetHeadGroupPosition()
    {
        if (!headGroup || !headBone) return;

        headGroup.position = headBone.position;
        headGroup.rotation = headBone.rotation;
        // For that child the product is 0.7 × 1.43, back to 1.
        headGroup.localScale = Vector3.Scale(headBone.localScale, skeletonRoot.localScale);
    }

    void SetCharacterBody()
    {
        if (!body || !head) return;

        Archetype archetype = archetypes[archetypeIndex];

        // If any of the four assets is missing, neither renderer changes, so a half-filled
        // archetype is not applied.
        if (!archetype.body || !archetype.bodyMaterial || !archetype.head || !archetype.headMaterial)return;

        body.sharedMesh = archetype.body;
        body.sharedMaterial = archetype.bodyMaterial;

        head.sharedMesh = archetype.head;
        head.sharedMaterial = archetype.headMaterial;
    }

    void SetEyesColour(bool random = false)
    {
        if (!eyesColoursPalette || !eyesColoursPalette.eyesColours[eyesColourIndex]) return;

        MeshRenderer eyeLeftMR = eyeLeft.GetComponent<MeshRenderer>();
        MeshRenderer eyeRightMR = eyeRight.GetComponent<MeshRenderer>();

        if (random)
        {
            eyesColourIndex = Random.Range(0, eyesColoursPalette.eyesColours.Length);
        }

        eyeLeftMR.sharedMaterial = eyesColoursPalette.eyesColours[eyesColourIndex];
        eyeRightMR.sharedMaterial = eyesColoursPalette.eyesColours[eyesColourIndex];
    }

    void SetCharacterOutfit(bool randomizeHat = false, bool randomizeHair = false, bool randomizeProp = false, bool randomizeUp = false, bool randomizeDown = false, bool randomizeShoes = false)
    {
        if (!outfitHat || !outfitHair || !outfitProp) return;
        if (!outfitUp || !outfitDown || !outfitShoes) return;

        if (randomizeHat)
        {
            // Integer Random.Range excludes its maximum, so hats and props may roll -1 (no item),
            // while hair, ups, downs and shoes start at 0 and show an item whenever their array is
            // non-empty.
            hatIndex = Random.Range(-1, archetypes[archetypeIndex].hats.Length);
        }
        if (randomizeHair)
        {
            hairIndex = Random.Range(0, archetypes[archetypeIndex].hair.Length);
        }
        if (randomizeProp)
        {
            propIndex = Random.Range(-1, archetypes[archetypeIndex].props.Length);
        }
        if (randomizeUp)
        {
            upIndex = Random.Range(0, archetypes[archetypeIndex].ups.Length);
        }
        if (randomizeDown)
        {
            downIndex = Random.Range(0, archetypes[archetypeIndex].downs.Length);
        }
        if (randomizeShoes)
        {
            shoesIndex = Random.Range(0, archetypes[archetypeIndex].shoes.Length);
        }


        // The clamp keeps the array read valid when the index is -1. An empty array gives no
        // outfit, and GetOutfit then hides the slot.
        GetOutfit(hatIndex, outfitHat, OutfitAt(archetypes[archetypeIndex].hats, hatIndex));
        GetOutfit(hairIndex, outfitHair, OutfitAt(archetypes[archetypeIndex].hair, hairIndex));
        GetOutfit(propIndex, outfitProp, OutfitAt(archetypes[archetypeIndex].props, propIndex));

        GetOutfit(upIndex, outfitUp, OutfitAt(archetypes[archetypeIndex].ups, upIndex));
        GetOutfit(downIndex, outfitDown, OutfitAt(archetypes[archetypeIndex].downs, downIndex));
        GetOutfit(shoesIndex, outfitShoes, OutfitAt(archetypes[archetypeIndex].shoes, shoesIndex));
    }

    private static Outfit OutfitAt(Outfit[] outfits, int index)
    {
        // Index 2 reads outfits[2]; index -1 reads outfits[0], which GetOutfit ignores because the
        // index is -1.
        return outfits.Length > 0 ? outfits[Mathf.Clamp(index, 0, 100)] : null;
    }

    void GetOutfit(int index, SkinnedMeshRenderer outfitSMR, Outfit outfit)
    {
        // A missing mesh or material still activates the slot but leaves its previous mesh and
        // material in place.
        if (index != -1 && outfit)
        {
            outfitSMR.gameObject.SetActive(true);
            if (!outfit.mesh || !outfit.material) return;

            outfitSMR.sharedMesh = outfit.mesh;
            outfitSMR.sharedMaterial = outfit.material;
        }
        else
        {
            outfitSMR.gameObject.SetActive(false);
        }
    }

    public void RandomizeCharacter()
    {
        // Float Random.Range includes both ends, so the scale stays within the 0.9 to 1.1
        // inspector range.
        archetypeIndex = Random.Range(0, archetypes.Length);
        skeletonScale = Random.Range(0.9f, 1.1f);

        SetSkeletonScale();
        SetEyesPosition();
        SetCharacterBody();
        SetCharacterOutfit(true, true, true, true, true, true);

        randomizeCharacter = false;
    }
}

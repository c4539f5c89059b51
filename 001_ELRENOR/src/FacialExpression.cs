/*
 * Stores one facial expression as an asset: fifteen blend shape weights and three material floats,
 * all held in the nested Settings. Settings does the work. It writes its values onto a
 * SkinnedMeshRenderer, with blend shapes chosen by fixed index constants and material floats set
 * through cached shader property ids. It can also read those values back into a new Settings, or
 * interpolate two sets either into a new Settings or straight onto the renderer. Every renderer
 * operation first runs the blend shape count check and otherwise does nothing, or returns null.
 * The outer class adds read-only properties and static wrappers that ignore null assets before
 * handing off to Settings.
 */
using System;
using System.Text;
using ELRENOR;
using UnityEngine;

[CreateAssetMenu(fileName = "FacialExpression", menuName = "Facial Expression", order = 101)]
public class FacialExpression : ScriptableObject
{
    /// <summary>
    /// Serializable so Unity stores it inside the asset and draws it in the inspector. The Range
    /// attributes limit the inspector sliders only; no method here clamps values, so code can
    /// assign weights outside them.
    /// </summary>
    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Each weight is written at the index constant with the same name plus Index, declared
        /// further down in the outer class.
        /// </summary>
        [Header("Blend Shapes")]
        [Range(0, 100)] public float eyebrowRightAngry;
        [Range(0, 100)] public float eyebrowLeftAngry;
        [Range(0, 100)] public float eyebrowRightSad;
        [Range(0, 100)] public float eyebrowLeftSad;
        [Range(0, 100)] public float eyebrowRightSurprised;
        [Range(0, 100)] public float eyebrowLeftSurprised;
        [Range(0, 100)] public float blinkRight;
        [Range(0, 100)] public float blinkLeft;
        [Range(0, 100)] public float mouthSmirkRight;
        [Range(0, 100)] public float mouthSmirkLeft;
        [Range(0, 100)] public float mouthSulk;
        [Range(0, 100)] public float mouthSmileOpen;
        [Range(0, 100)] public float mouthSmile;
        [Range(0, 100)] public float mouthKiss;
        [Range(0, 100)] public float mouthOpen;

        /// <summary>
        /// These go to the material rather than the mesh. Only smirk allows negative values, down
        /// to -1.
        /// </summary>
        [Header("Material Settings")]
        [Range(0f, 1f)] public float materialAngriness;
        [Range(0f, 1f)] public float materialTears;
        [Range(-1f, 1f)] public float materialSmirk;

        public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            ApplyExpressionSettingsToSkinnedMesh(this, skinnedMeshRenderer);
        }

        /// <summary>
        /// Writes every field: the blend shapes first, then the material floats. If the
        /// compatibility check fails, nothing is written, so a renderer never ends up with only
        /// part of an expression.
        /// </summary>
        public static void ApplyExpressionSettingsToSkinnedMesh(Settings expressionSettings, SkinnedMeshRenderer skinnedMeshRenderer)
        {
            if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
            {
                // Silent return: the renderer keeps its previous state and nothing is logged.
                return;
            }

            // Shapes are addressed by position, never by name, so a mesh whose blend shapes are
            // ordered differently gets each weight on the wrong shape.
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightAngryIndex, expressionSettings.eyebrowRightAngry);
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftAngryIndex, expressionSettings.eyebrowLeftAngry);
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSadIndex, expressionSettings.eyebrowRightSad);
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSadIndex, expressionSettings.eyebrowLeftSad);
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSurprisedIndex, expressionSettings.eyebrowRightSurprised);
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSurprisedIndex, expressionSettings.eyebrowLeftSurprised);
            skinnedMeshRenderer.SetBlendShapeWeight(blinkRightIndex, expressionSettings.blinkRight);
            skinnedMeshRenderer.SetBlendShapeWeight(blinkLeftIndex, expressionSettings.blinkLeft);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmirkRightIndex, expressionSettings.mouthSmirkRight);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmirkLeftIndex, expressionSettings.mouthSmirkLeft);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkIndex, expressionSettings.mouthSulk);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileOpenIndex, expressionSettings.mouthSmileOpen);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileIndex, expressionSettings.mouthSmile);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthKissIndex, expressionSettings.mouthKiss);
            skinnedMeshRenderer.SetBlendShapeWeight(mouthOpenIndex, expressionSettings.mouthOpen);

            // sharedMaterial is the material asset used by the renderer, not a per-renderer copy,
            // so these values are seen by every renderer sharing that material.
            Material material = skinnedMeshRenderer.sharedMaterial;
            
            material.SetFloat(materialAngrinessID, expressionSettings.materialAngriness);
            material.SetFloat(materialTearsID, expressionSettings.materialTears);
            material.SetFloat(materialSmirkID, expressionSettings.materialSmirk);
        }

        /// <summary>
        /// Same path as the apply method, but each value is Mathf.Lerp(from, to, t), which clamps t
        /// to 0..1. With mouthOpen going from 20 to 80, t = 0.25 gives 20 + 60 × 0.25 = 35, and t =
        /// 1.5 gives 80. Nothing is stored, so each step of a transition needs its own call.
        /// </summary>
        public static void BlendExpressionSettingsOnSkinnedMesh(Settings expressionSettingsFrom, Settings expressionSettingsTo, float t, SkinnedMeshRenderer skinnedMeshRenderer)
        {
            if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
            {
                return;
            }

            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t));
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t));
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t));
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t));
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t));
            skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t));
            skinnedMeshRenderer.SetBlendShapeWeight(blinkRightIndex, Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t));
            skinnedMeshRenderer.SetBlendShapeWeight(blinkLeftIndex, Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmirkRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmirkRight, expressionSettingsTo.mouthSmirkRight, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmirkLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmirkLeft, expressionSettingsTo.mouthSmirkLeft, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkIndex, Mathf.Lerp(expressionSettingsFrom.mouthSulk, expressionSettingsTo.mouthSulk, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmile, expressionSettingsTo.mouthSmile, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthKissIndex, Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t));
            skinnedMeshRenderer.SetBlendShapeWeight(mouthOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t));

            Material material = skinnedMeshRenderer.sharedMaterial;

            // For materialSmirk going from -1 to 1, t = 0.5 yields 0, so a signed value passes
            // through neutral halfway.
            material.SetFloat(materialAngrinessID, Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t));
            material.SetFloat(materialTearsID, Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t));
            material.SetFloat(materialSmirkID, Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t));
        }

        /// <summary>
        /// Unity's bool conversion rejects a null or destroyed renderer or mesh. The count must
        /// then exceed the highest index used, mouthOpenIndex 14, so a mesh needs at least 15 blend
        /// shapes; one with 14 fails and every caller returns early. The material is not checked
        /// here.
        /// </summary>
        public static bool IsSkinnedMeshCompatible(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            if (!skinnedMeshRenderer || !skinnedMeshRenderer.sharedMesh)
                return false;

            return (skinnedMeshRenderer.sharedMesh.blendShapeCount > mouthOpenIndex);
        }

        /// <summary>
        /// Does the reverse of apply: it captures whatever the renderer currently shows, including
        /// a blend left partway. It returns null for an incompatible renderer, so callers must
        /// check the result before use.
        /// </summary>
        public static Settings GetSettingsFromSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
            {
                return null;
            }

            var expressionSettings = new Settings();

            expressionSettings.eyebrowRightAngry = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightAngryIndex);
            expressionSettings.eyebrowLeftAngry = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftAngryIndex);
            expressionSettings.eyebrowRightSad = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightSadIndex);
            expressionSettings.eyebrowLeftSad = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftSadIndex);
            expressionSettings.eyebrowRightSurprised = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightSurprisedIndex);
            expressionSettings.eyebrowLeftSurprised = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftSurprisedIndex);
            expressionSettings.blinkRight = skinnedMeshRenderer.GetBlendShapeWeight(blinkRightIndex);
            expressionSettings.blinkLeft = skinnedMeshRenderer.GetBlendShapeWeight(blinkLeftIndex);
            expressionSettings.mouthSmirkRight = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmirkRightIndex);
            expressionSettings.mouthSmirkLeft = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmirkLeftIndex);
            expressionSettings.mouthSulk = skinnedMeshRenderer.GetBlendShapeWeight(mouthSulkIndex);
            expressionSettings.mouthSmileOpen = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmileOpenIndex);
            expressionSettings.mouthSmile = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmileIndex);
            expressionSettings.mouthKiss = skinnedMeshRenderer.GetBlendShapeWeight(mouthKissIndex);
            expressionSettings.mouthOpen = skinnedMeshRenderer.GetBlendShapeWeight(mouthOpenIndex);

            // Reads from the same shared material that the apply and blend methods write to.
            Material material = skinnedMeshRenderer.sharedMaterial;

            expressionSettings.materialAngriness = material.GetFloat(materialAngrinessID);
            expressionSettings.materialTears = material.GetFloat(materialTearsID);
            expressionSettings.materialSmirk = material.GetFloat(materialSmirkID);

            return expressionSettings;
        }

        /// <summary>
        /// Mathf.Lerp is applied field by field into a fresh Settings, leaving both inputs
        /// untouched. Because t is clamped, t = 0 copies from and t = 1 copies to. Unlike the
        /// renderer methods it checks nothing, so passing a null Settings throws
        /// NullReferenceException.
        /// </summary>
        public static Settings Lerp(Settings expressionSettingsFrom, Settings expressionSettingsTo, float t)
        {
            return new Settings
            {
                eyebrowRightAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t),
                eyebrowLeftAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t),
                eyebrowRightSad = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t),
                eyebrowLeftSad = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t),
                eyebrowRightSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t),
                eyebrowLeftSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t),
                blinkRight = Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t),
                blinkLeft = Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t),
                mouthSmirkRight = Mathf.Lerp(expressionSettingsFrom.mouthSmirkRight, expressionSettingsTo.mouthSmirkRight, t),
                mouthSmirkLeft = Mathf.Lerp(expressionSettingsFrom.mouthSmirkLeft, expressionSettingsTo.mouthSmirkLeft, t),
                mouthSulk = Mathf.Lerp(expressionSettingsFrom.mouthSulk, expressionSettingsTo.mouthSulk, t),
                mouthSmileOpen = Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t),
                mouthSmile = Mathf.Lerp(expressionSettingsFrom.mouthSmile, expressionSettingsTo.mouthSmile, t),
                mouthKiss = Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t),
                mouthOpen = Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t),
                materialAngriness = Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t),
                materialTears = Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t),
                materialSmirk = Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t)
        };
        }

        /// <summary>
        /// Produces a multi-line dump: a header, one "name: value" line per blend shape, a blank
        /// line, then the three material values.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder("FacialExpression.Settings");

            stringBuilder.Append("\neyebrowRightAngry: " + this.eyebrowRightAngry);
            stringBuilder.Append("\neyebrowLeftAngry: " + this.eyebrowLeftAngry);
            stringBuilder.Append("\neyebrowRightSad: " + this.eyebrowRightSad);
            stringBuilder.Append("\neyebrowLeftSad: " + this.eyebrowLeftSad);
            stringBuilder.Append("\neyebrowRightSurprised: " + this.eyebrowRightSurprised);
            stringBuilder.Append("\neyebrowLeftSurprised: " + this.eyebrowLeftSurprised);
            stringBuilder.Append("\nblinkRight: " + this.blinkRight);
            stringBuilder.Append("\nblinkLeft: " + this.blinkLeft);
            stringBuilder.Append("\nmouthSmirkRight: " + this.mouthSmirkRight);
            stringBuilder.Append("\nmouthSmirkLeft: " + this.mouthSmirkLeft);
            stringBuilder.Append("\nmouthSulk: " + this.mouthSulk);
            stringBuilder.Append("\nmouthSmileOpen: " + this.mouthSmileOpen);
            stringBuilder.Append("\nmouthSmile: " + this.mouthSmile);
            stringBuilder.Append("\nmouthKiss: " + this.mouthKiss);
            stringBuilder.Append("\nmouthOpen: " + this.mouthOpen);

            stringBuilder.Append("\n");

            stringBuilder.Append("\nmaterialAngriness: " + this.materialAngriness);
            stringBuilder.Append("\nmaterialTears: " + this.materialTears);
            stringBuilder.Append("\nmaterialSmirk: " + this.materialSmirk);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// The single set of values this asset holds; every property below reads from it.
    /// </summary>
    [Header("Settings")]
    public Settings settings;

    // blend shape indexes

    public const int eyebrowRightAngryIndex = 0;
    public const int eyebrowLeftAngryIndex = 1;
    public const int eyebrowRightSadIndex = 2;
    public const int eyebrowLeftSadIndex = 3;
    public const int eyebrowRightSurprisedIndex = 4;
    public const int eyebrowLeftSurprisedIndex = 5;
    public const int blinkRightIndex = 6;
    public const int blinkLeftIndex = 7;
    public const int mouthSmirkRightIndex = 8;
    public const int mouthSmirkLeftIndex = 9;
    public const int mouthSulkIndex = 10;
    public const int mouthSmileOpenIndex = 11;
    public const int mouthSmileIndex = 12;
    public const int mouthKissIndex = 13;
    /// <summary>
    /// This is the highest index, and IsSkinnedMeshCompatible compares blendShapeCount against it.
    /// A new shape with a larger index needs that comparison changed too.
    /// </summary>
    public const int mouthOpenIndex = 14;

    // getters

    public float eyebrowRightAngry
    {
        // These properties are read-only views onto settings; any change has to be made on
        // settings itself.
        get
        {
            return this.settings.eyebrowRightAngry;
        }
    }

    public float eyebrowLeftAngry
    {
        get
        {
            return this.settings.eyebrowLeftAngry;
        }
    }

    public float eyebrowRightSad
    {
        get
        {
            return this.settings.eyebrowRightSad;
        }
    }

    public float eyebrowLeftSad
    {
        get
        {
            return this.settings.eyebrowLeftSad;
        }
    }

    public float eyebrowRightSurprised
    {
        get
        {
            return this.settings.eyebrowRightSurprised;
        }
    }

    public float eyebrowLeftSurprised
    {
        get
        {
            return this.settings.eyebrowLeftSurprised;
        }
    }

    public float blinkRight
    {
        get
        {
            return this.settings.blinkRight;
        }
    }

    public float blinkLeft
    {
        get
        {
            return this.settings.blinkLeft;
        }
    }

    public float mouthSmirkRight
    {
        get
        {
            return this.settings.mouthSmirkRight;
        }
    }

    public float mouthSmirkLeft
    {
        get
        {
            return this.settings.mouthSmirkLeft;
        }
    }

    public float mouthSulk
    {
        get
        {
            return this.settings.mouthSulk;
        }
    }

    public float mouthSmileOpen
    {
        get
        {
            return this.settings.mouthSmileOpen;
        }
    }

    public float mouthSmile
    {
        get
        {
            return this.settings.mouthSmile;
        }
    }

    public float mouthKiss
    {
        get
        {
            return this.settings.mouthKiss;
        }
    }

    public float mouthOpen
    {
        get
        {
            return this.settings.mouthOpen;
        }
    }

    public float materialAngriness
    {
        get
        {
            return this.settings.materialAngriness;
        }
    }

    public float materialTears
    {
        get
        {
            return this.settings.materialTears;
        }
    }

    public float materialSmirk
    {
        get
        {
            return this.settings.materialSmirk;
        }
    }

    // cached shader property ids

    public static int materialAngrinessID = Shader.PropertyToID("_Angriness");
    /// <summary>
    /// The ids are resolved once, when the class is first used, and shared by every apply, blend
    /// and read call, so no string lookup happens per frame.
    /// </summary>
    public static int materialTearsID = Shader.PropertyToID("_Tears");
    public static int materialSmirkID = Shader.PropertyToID("_Smirk");

    // functions

    public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        // Goes through the static method so a null asset is handled in one place.
        ApplyExpressionToSkinnedMesh(this, skinnedMeshRenderer);
    }

    /// <summary>
    /// A null or destroyed asset is ignored. Otherwise its settings take the same
    /// compatibility-checked apply path.
    /// </summary>
    public static void ApplyExpressionToSkinnedMesh(FacialExpression facialExpression, SkinnedMeshRenderer skinnedMeshRenderer)
    {
        if (!facialExpression)
        {
            return;
        }

        Settings.ApplyExpressionSettingsToSkinnedMesh(facialExpression.settings, skinnedMeshRenderer);
    }

    /// <summary>
    /// If either asset is null or destroyed, nothing changes, even when t would only pick the other
    /// one. Otherwise it behaves like the Settings blend, with the same clamping of t.
    /// </summary>
    public static void BlendExpressionsOnSkinnedMesh(FacialExpression facialExpressionFrom, FacialExpression facialExpressionTo, float t, SkinnedMeshRenderer skinnedMeshRenderer)
    {
        if (!facialExpressionFrom || !facialExpressionTo)
        {
            return;
        }

        Settings.BlendExpressionSettingsOnSkinnedMesh(facialExpressionFrom.settings, facialExpressionTo.settings, t, skinnedMeshRenderer);
    }
}

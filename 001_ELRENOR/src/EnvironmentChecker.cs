/*
 * Checks the sprite renderers under this object and logs one error per offending renderer instead
 * of throwing. SanityCheck requires every renderer that has a sprite to use a shared material
 * whose name starts with MAT_SpriteEnvironment, then runs the base check. LDSanityCheck reports
 * renderers with no sprite, and sprites whose pixels-per-unit value differs from the shared
 * settings.
 */
using ELRENOR;
using UnityEngine;

public class EnvironmentChecker : ELRENORMono, ILDSanityCheck
{
    public override void SanityCheck()
    {
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in sprites)
        {
            // Renderers without a sprite are skipped here because LDSanityCheck reports those.
            if (spriteRenderer.sprite != null && !spriteRenderer.sharedMaterial.name.StartsWith("MAT_SpriteEnvironment"))
            {
                Debug.LogError("Environment sprite " + spriteRenderer.gameObject.name + " has an image ("+ spriteRenderer.sprite.name +") that doesn't use MAT_SpriteEnvironment ");
            }
        }

        base.SanityCheck();
    }

    public void LDSanityCheck(LDSharedSettings settings)
    {
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in sprites)
        {
            if (spriteRenderer.sprite == null)
            {
                Debug.LogError("Environment sprite " + spriteRenderer.gameObject.name + " has no sprite");
            }
            else if (spriteRenderer.sprite.pixelsPerUnit != settings.spritePixelPerUnit)
            {
                // This is an exact float comparison, so a sprite at 100.5 pixels per unit is
                // reported against a setting of 100.
                Debug.LogError("Environment sprite " + spriteRenderer.gameObject.name + " has " + spriteRenderer.sprite.pixelsPerUnit + " pixels per unit (should be : " + settings.spritePixelPerUnit + ")");
            }
        }
    }
}

/*
 * Logs an error for each Canvas under this object whose z lies below the main camera's z, and for
 * every SpriteRenderer under it, then runs the base check.
 */
using ELRENOR;
using UnityEngine;

public class LDChecker : ELRENORMono
{
    public override void SanityCheck()
    {
        float cameraZPos = Camera.main.transform.position.z;
                
        Canvas[] canvases = GetComponentsInChildren<Canvas>();
        foreach (var canvas in canvases)
        {
            // With the camera at z=-10, a canvas at z=-12 is reported, while a canvas at z=-10
            // passes.
            if (canvas.transform.position.z < cameraZPos)
            {
                Debug.LogError("Canvas " + canvas.name + " is behind the camera and can't be clicked");
            }
        }
                
        SpriteRenderer[] sprite = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in sprite)
        {
            Debug.LogError(spriteRenderer.gameObject.name + " has a SpriteRenderer. They are not allowed in LD");
        }
        
        base.SanityCheck();
    }
}

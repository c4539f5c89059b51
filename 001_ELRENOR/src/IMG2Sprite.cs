using System.IO;
using UnityEngine;

public static class IMG2Sprite {
    //Loading Sprite
    public static Sprite LoadNewSprite(string file, float pixelsPerUnit = 100.0f) {
        Texture2D spriteTexture = LoadTexture(file);

        // Returns null when the file cannot be loaded.
        if (spriteTexture == null) return null;

        // Pivot (0,0) is the bottom-left corner of the full texture.
        return Sprite.Create(spriteTexture, new Rect(0, 0, spriteTexture.width, spriteTexture.height),
            new Vector2(0, 0), pixelsPerUnit);
    }

    public static Texture2D LoadTexture(string file) {
        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if (File.Exists(file)) {
            byte[] fileData = File.ReadAllBytes(file);
            // The 2x2 size is temporary. LoadImage resizes the texture to the image's size.
            Texture2D tex2D = new Texture2D(2, 2);
            if (tex2D.LoadImage(fileData)) // Load the imagedata into the texture (size is set automatically)
                return tex2D; // If data = readable -> return texture
        }

        // Logs "File not found" even when the file exists but its data could not be decoded.
        Debug.LogError("File not found " + file);
        return null;
    }
}

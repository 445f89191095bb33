/*
 * Shifts the material's texture offset with the main camera's x and y, so the texture moves by one
 * full tile for each textureCenter units of camera travel.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour {
    void Update()
    {
        Vector2 cameraPos = new Vector2(Camera.mainCamera.transform.position.x, Camera.mainCamera.transform.position.y);
        Vector2 textureCenter = new Vector2(transform.localScale.x / renderer.material.mainTextureScale.x, transform.localScale.y / renderer.material.mainTextureScale.y);
        // Example: localScale.x 20 with tiling 2 gives textureCenter 10, so a camera at x = 5 sets
        // the offset to 0.5.
        renderer.material.mainTextureOffset = new Vector2(cameraPos.x / textureCenter.x, cameraPos.y / textureCenter.y);
    }

    // Otherwise we leak textures
    void OnDestroy()
    {
        // Reading renderer.material gives this object its own material copy, and that copy is
        // destroyed here.
        DestroyImmediate(renderer.material);
    }
}

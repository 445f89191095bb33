/*
 * Builds a small grid of colored squares that previews the current wave's color scheme beside a
 * lattice, and fades the squares in or out by broadcasting FadeIn or FadeOut. The grid is 2x2 for
 * schemes with fewer than five colors and 3x3 otherwise, sized so it spans
 * latticeInstance.squareSpacing. EstimatePreviewSize repeats the sizing arithmetic without
 * creating any objects.
 */
using UnityEngine;
using System.Collections;

public class WaveColorPreview : MonoBehaviour {
    public EffectsMesh previewSquarePrefab;
    
    public float EstimatePreviewSize(LatticeInstance latticeInstance)
    {
        Lattice lattice = NavigationManager.CurrentWave.lattices[0];
        if(lattice == null)
            return 0;
        
        // 2x2 for schemes with fewer than five colors, 3x3 for five or more.
        int colorCount = 2;
        if(lattice.colorScheme.colors.Length >= 5)
            colorCount = 3;
        
        float initialSpacing = latticeInstance.squareSpacing;
        float combinedScale = (previewSquarePrefab.transform.localScale.x * 1.1f);
        // The scale terms cancel: spacing = squareSpacing / colorCount, so the result equals
        // squareSpacing. Example: spacing 3 and prefab scale 0.5 with 3 colors give combinedScale
        // 0.55, squaresPerSide about 1.818, spacing 1.0, and a result of 3.
        float squaresPerSide = (initialSpacing / combinedScale) / colorCount;
        float spacing = previewSquarePrefab.transform.localScale.x * 1.1f * squaresPerSide;
        
        return colorCount * spacing;
    }

    public void Initialize(LatticeInstance latticeInstance)
    {
        // A child named Preview means the grid is already built, so repeated calls leave it as it
        // is.
        Transform indicator = transform.FindChild("Preview");
        if(indicator != null)  // Dupes
            return;
        
        Lattice lattice = NavigationManager.CurrentWave.lattices[1];
        if(lattice != null)
        {
            int colorCount = 2;
            if(lattice.colorScheme.colors.Length >= 5)
                colorCount = 3;
            
            float initialSpacing = latticeInstance.squareSpacing;
            float combinedScale = (previewSquarePrefab.transform.localScale.x * 1.1f);
            
            float squaresPerSide = (initialSpacing / combinedScale) / colorCount;
            float spacing = previewSquarePrefab.transform.localScale.x * 1.1f * squaresPerSide;
            
            float circleSize = (colorCount * spacing);
            // Squares sit at 0 to (n-1)*spacing, so shifting by (n-1)*spacing/2 centers the grid;
            // for 3 squares with spacing 1, the positions are 0, 1, 2 and the offset is 1.
            float offset = (circleSize - spacing) / 2;
            
            GameObject gameObjectHolder = new GameObject("Preview");
            gameObjectHolder.transform.parent = transform;
            gameObjectHolder.transform.localRotation = Quaternion.identity;
            gameObjectHolder.transform.localScale = Vector3.one;
            gameObjectHolder.transform.localPosition = new Vector3(-offset, -offset, 0);
            
            // -1 marks an empty cell; the cell index is x + y*colorCount, with y increasing
            // upward.
            int[] colorValues = new int[colorCount * colorCount];
            for(int i = 0; i < colorValues.Length; i++) {
                colorValues[i] = -1;
            }
            
            if(lattice.colorScheme.colors.Length < 5) {
                // 2x2 layout: bottom-left gets color 0, top-right color 1, bottom-right color 2
                // and top-left color 3.
                colorValues[0] = 0;
                colorValues[3] = 1;
                
                colorValues[1] = 2;
                colorValues[2] = 3;
            }
            else {
                // 3x3 layout: the bottom row holds colors 0 to 2, the right column continues
                // upward with 3 and 4, and the center holds color 5 only for exactly six colors.
                // Other cells stay empty, and colors past the sixth are not shown.
                colorValues[0] = 0;
                colorValues[1] = 1;
                colorValues[2] = 2;
                
                colorValues[5] = 3;
                colorValues[8] = 4;
                
                if(lattice.colorScheme.colors.Length == 6)
                    colorValues[4] = 5;
            }
            
            for(int y = 0; y < colorCount; y++) {
                for(int x = 0; x < colorCount; x++) {
                    int index = x + y * colorCount;
                    // Skips empty cells and colors beyond the scheme's length; for example, a
                    // 3-color scheme leaves cell 2 empty.
                    if(colorValues[index] == -1 || colorValues[index] >= lattice.colorScheme.colors.Length)
                        continue;
                    
                    Color color = lattice.colorScheme.colors[colorValues[index]];
                    
                    EffectsMesh square = Instantiate(previewSquarePrefab) as EffectsMesh;
                    square.transform.parent = gameObjectHolder.transform;
                    // Square width becomes prefab scale times squaresPerSide, and spacing is 1.1
                    // times that width, which leaves a 10% gap.
                    square.transform.localScale = square.transform.localScale * squaresPerSide;
                    square.transform.localPosition = new Vector3(x * spacing, y * spacing, 0);
                    square.transform.localRotation = Quaternion.identity;
                    square.color = color;
                    // The squares start invisible until AnimateIn's FadeIn broadcast.
                    square.alpha = 0;
                }
            }
        }
    }
    
    public void AnimateIn(float delay = 0)
    {
        StartCoroutine(ShowCoroutine(delay));
    }
    
    IEnumerator ShowCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // BroadcastMessage reaches this object and all its children; DontRequireReceiver lets
        // objects without a FadeIn handler pass silently.
        gameObject.BroadcastMessage("FadeIn", 1f, SendMessageOptions.DontRequireReceiver);
    }
    
    public void AnimateOut(float delay = 0)
    {
        StartCoroutine(HideCoroutine(delay));
    }
    
    IEnumerator HideCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.BroadcastMessage("FadeOut", 0.5f, SendMessageOptions.DontRequireReceiver);
    }
}

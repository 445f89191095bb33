/*
 * Builds and animates the mesh for one color option: a bar of fixed width whose length changes,
 * capped by a triangular tip. It listens to SelectColorButton.ColorSelected and compares its
 * material RGB with ConsoleController.Instance.SelectedColor. A match animates it to
 * selectedLength at full alpha; otherwise it goes to unselectedLength at half alpha. Dismiss
 * shrinks it to zero length and zero alpha. Each animation coroutine calls UpdatePickerMesh, which
 * rewrites the vertex, uv and triangle arrays and pushes them to the MeshFilter; Initialize runs
 * on the first animation request.
 */
using UnityEngine;
using System.Collections;

public class ColorPickerLineMesh : MonoBehaviour {
    public float width = 1f;
    public float selectedLength;
    public float unselectedLength;
        
    /// <summary>
    /// The last length drawn, which every animation starts from; it begins at 0.
    /// </summary>
    private float currentLength;
    /// <summary>
    /// Recomputed in Initialize from the object's position relative to the camera.
    /// </summary>
    public bool flipped;
    
    public bool isSelected;
	
	/// <summary>
	/// Fixed sizes: five vertices and three triangles.
	/// </summary>
	private Vector3[] vertices;
	private Vector2[] uvs;
	private int[] triangles;
		
	private MeshFilter meshFilter;
    
    
    #region PlaneRenderer
    public Color color {
        get {
            // renderer.material returns this object's own instance, which is destroyed in
            // OnDestroy.
            return renderer.material.color;
        }
        set {
            renderer.material.color = value;
        }
    }
    
    public float alpha {
        get {
            return renderer.material.color.a;
        }
        set {
            Color col = renderer.material.color;
            // Only alpha changes; RGB is kept because the selection logic compares it.
            renderer.material.color = new Color(col.r, col.g, col.b, value);
        }
    }
    #endregion
       
    #region Initialization and Cleanup
    public void OnEnable() {
        SelectColorButton.ColorSelected += ColorSelected;
    }
    
    public void OnDisable() {
        SelectColorButton.ColorSelected -= ColorSelected;
    }
    
    private void OnDestroy()
    {
        DestroyImmediate(renderer.material);
    }
    #endregion    
    
    #region Mesh handling
    void Initialize() {
        meshFilter = gameObject.GetComponent<MeshFilter>();
        
        vertices = new Vector3[5];
        uvs = new Vector2[5];
        triangles = new int[3 * 3];
        
        Vector3 diff = transform.position - Camera.mainCamera.transform.position;
        // Flipped when the object lies at least 0.01 along the camera's right axis, which mirrors
        // the shape.
        flipped = Vector3.Dot(diff, Camera.mainCamera.transform.right) >= 0.01;
    }
    
    void UpdatePickerMesh(float length) 
    {
        currentLength = length;
        
        // Vertices 0 to 3 form the bar, from y = 0 to length and centered on x = 0; vertex 4 sits
        // above the right top corner and forms the tip.
        vertices[0] = new Vector3(-width * 0.5f, 0, 0);
        vertices[1] = new Vector3(width * 0.5f, 0, 0);
        vertices[2] = new Vector3(-width * 0.5f, length, 0);
        vertices[3] = new Vector3(width * 0.5f, length, 0);
        // The tip height grows with progress from unselected to selected length. Example: with
        // selected 2 and unselected 1, length 1 gives a flat tip, 1.5 gives width*0.5, and 2 gives
        // the full width.
        vertices[4] = new Vector3(width * 0.5f, length + width * (1 - Mathf.Clamp01((selectedLength - length)/ (selectedLength - unselectedLength))));
		
		// The bar samples the middle third of the texture and the tip reaches its top; 0.01 and
		// 0.99 keep the samples inside the edges.
		uvs[0] = new Vector2(0.01f, 0.33333333f);
		uvs[1] = new Vector2(0.99f, 0.33333333f);
		uvs[2] = new Vector2(0.01f, 0.6666666f);
		uvs[3] = new Vector2(0.99f, 0.6666666f);
		uvs[4] = new Vector2(0.99f, 0.99f);
        
        if(flipped) {
            // Mirroring x reverses the winding, so the flipped branch lists each triangle in the
            // opposite order to keep the faces pointing the same way.
            for(int i = 0; i < vertices.Length; i++)
                vertices[i].x *= -1;
            
            // X flip order (because flipping an axis changes ther normal)
            triangles[0] = 2;
            triangles[1] = 0;
            triangles[2] = 1;
            
            triangles[3] = 2;
            triangles[4] = 1;
            triangles[5] = 3;
            
            triangles[6] = 2;
            triangles[7] = 3;
            triangles[8] = 4;
        }
        else {
            triangles[0] = 0;
            triangles[1] = 2;
            triangles[2] = 1;
            
            triangles[3] = 1;
            triangles[4] = 2;
            triangles[5] = 3;
			
            triangles[6] = 2;
            triangles[7] = 4;
            triangles[8] = 3;
        }
        
        
        
        UpdateMesh();
    }
	
	
	void UpdateMesh() {
		// Clear comes first and vertices are set before triangles, because Unity checks triangle
		// indices against the current vertex count.
		Mesh mesh = meshFilter.mesh;
        
        mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}
    #endregion
    
    #region Animation
    public void ColorSelected(Color selectedColor) {
        // Animates only when the state would change: unselected and this color was just chosen, or
        // selected and another color was chosen. The RGB match is exact and alpha is ignored.
        if((!isSelected && color.r == selectedColor.r 
        && color.g == selectedColor.g
        && color.b == selectedColor.b) ||
        (isSelected && (color.r != selectedColor.r 
        || color.g != selectedColor.g
        || color.b != selectedColor.b))) {
            PickerAnimateToAppropriateState();
        }
    }
    
    public void PickerAnimateToAppropriateState(float optionalDelay = 0) {
        if(meshFilter == null || vertices.Length == 0)
            Initialize();
        
        // Stops all three so that only one coroutine drives the mesh and alpha.
        StopCoroutine("PickerAnimateToSelectedHelper");
        StopCoroutine("PickerAnimateToDeselectHelper");
        StopCoroutine("PickerAnimateOut");
        
        // The decision reads ConsoleController's current selection, not the event argument.
        Color selColor = ConsoleController.Instance.SelectedColor;
        
        if(color.r == selColor.r && color.g == selColor.g && color.b == selColor.b) {
            StartCoroutine("PickerAnimateToSelectedHelper", optionalDelay);
            // isSelected holds the target state from the moment the animation starts.
            isSelected = true;
        }
        else {
            StartCoroutine("PickerAnimateToDeselectHelper", optionalDelay);
            isSelected = false;
        }
    }
    
    public void Dismiss(float optionalDelay = 0) {
        if(meshFilter == null || vertices.Length == 0)
            Initialize();
        
        StopCoroutine("PickerAnimateToSelectedHelper");
        StopCoroutine("PickerAnimateToDeselectHelper");
        StopCoroutine("PickerAnimateOut");
        
        isSelected = false;
        StartCoroutine("PickerAnimateOut", optionalDelay);
    }
    
    IEnumerator PickerAnimateToSelectedHelper(float animateInDelay) {
        float startAlpha = alpha;
        
        float velocity = 1;
        
        float timer = 0;
        // At velocity 1 the duration equals the remaining length, so growing from 0.5 to 2 takes
        // 1.5 s. If the bar is already at selectedLength, the loop is skipped and the mesh snaps.
        float duration = (selectedLength - currentLength) / velocity;
        while(timer < animateInDelay) {
            timer += Time.deltaTime;
            yield return null;
        }
        
        timer = 0;
        yield return null;
        while(timer < duration) {
            // UpdatePickerMesh overwrites currentLength, so the start point moves each frame and
            // the bar closes in faster than one Hermite curve would.
            UpdatePickerMesh(Mathfx.Hermite(currentLength, selectedLength, (timer / duration)));
            alpha = Mathfx.Hermite(startAlpha, 1, (timer / duration));
            if(Mathf.Abs(currentLength - selectedLength) < .01f) {
                // Within 0.01 of the target, the parent's SelectColorButton is activated, so the
                // parent must carry one.
                transform.parent.GetComponent<SelectColorButton>().isActive = true;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        
        UpdatePickerMesh(selectedLength);
        alpha = 1f;
        yield return null;
    }
    
    IEnumerator PickerAnimateToDeselectHelper(float animateInDelay) {
        float startAlpha = alpha;
        
        float velocity = 1;
        
        float timer = 0;
        // Abs handles bars both shorter and longer than unselectedLength, such as one growing from
        // 0 on first show.
        float duration = Mathf.Abs(currentLength - unselectedLength) / velocity;
        while(timer < animateInDelay) {
            timer += Time.deltaTime;
            yield return null;
        }
        
        timer = 0;
        while(timer < duration) {
            UpdatePickerMesh(Mathfx.Hermite(currentLength, unselectedLength, (timer / duration)));
            alpha = Mathfx.Hermite(startAlpha, .5f, (timer / duration));
            if(Mathf.Abs(currentLength - unselectedLength) < .01f)
                transform.parent.GetComponent<SelectColorButton>().isActive = true;
            timer += Time.deltaTime;
            yield return null;
        }
        
        UpdatePickerMesh(unselectedLength);
        alpha = .5f;
        yield return null;
    }
    
    IEnumerator PickerAnimateOut(float animateDelay) {
        yield return new WaitForSeconds(animateDelay);
        
        float velocity = 1;
        
        // At velocity 1 the duration equals the current length, so a zero-length bar skips the
        // loop.
        float duration = currentLength / velocity;
        // Steps in fixed waits of 1/60 s and advances t by the same amount, regardless of real
        // frame time.
        float frequency = 1f / 60;
        
        float startAlpha = alpha;
        float t = 0;
        while(t < duration) {
            float sequence = t / duration;
            
            UpdatePickerMesh(Mathfx.Hermite(currentLength, 0, sequence));
            alpha = Mathfx.Hermite(startAlpha, 0f, sequence);
            yield return new WaitForSeconds(frequency);
            t += frequency;
        }
        
        // At zero length, vertices 0 to 3 collapse onto y = 0.
        UpdatePickerMesh(0f);
        alpha = 0;
        yield break;
    }
    #endregion
}

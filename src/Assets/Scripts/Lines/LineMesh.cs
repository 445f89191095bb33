/*
 * Draws a line segment as a six-vertex mesh in three parts: a bottom cap, a stretchable body and a
 * top cap. DrawLineFromPathDistance stretches the body to the given distance and sizes the box
 * collider to match. The color setter enables the renderer only while alpha is above zero, and
 * FadeHelper eases alpha in or out over 0.15 s. Start allocates the vertex buffers, so drawing
 * needs Start to have run first.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class LineMesh : MonoBehaviour
{

	public float width = 1.0f;
	public bool flipped = false;

	Vector3[] vertices;
	Vector2[] uvs;
	int[] triangles;

	MeshFilter meshFilter;
	BoxCollider boxCollider;
	
	public Color color {
		get {
			return renderer.material.color;
		}
		set {
			// An alpha of exactly zero hides the renderer, and any positive alpha shows it again,
			// so fades also control visibility.
			if(value.a == 0.0f) {
				renderer.enabled = false;
			}
			
			else if(!renderer.enabled && value.a > 0.0f) {
				renderer.enabled = true;
			}
			
			renderer.material.color = value; 
		}
	}

	/// <summary>
	/// Hue and alpha each rebuild the whole colour through the color setter, so the renderer
	/// toggling still applies.
	/// </summary>
	public Vector3 hue {
		get {
			return new Vector3(color.r, color.g, color.b);
		}
		set {
			color = new Color(value.x, value.y, value.z, color.a);
		}
	}

	public float alpha {
		get {
			return color.a;
		}
		set {
			color = new Color(color.r, color.g, color.b, value);
		}
	}

	// Use this for initialization
	void Start () {	
		meshFilter = gameObject.GetComponent<MeshFilter>();
		boxCollider = gameObject.GetComponent<BoxCollider>();
		// Starts hidden until StartLine or a fade makes it visible.
		renderer.enabled = false;

		vertices = new Vector3[6];
		uvs = new Vector2[6];
		triangles = new int[12];
	}
	
	void OnDestroy() {
		DestroyImmediate(renderer.material);
	}
	
	public void StartLine() {
		renderer.enabled = true;
		Fade(true);
	}

	public void Hide () {
		// meshFilter is set in Start, so this check skips geometry if Start has not run yet; alpha
		// is still cleared.
		if (meshFilter != null) {
			DrawLineFromPathDistance(0f);
		}
		alpha = 0.0f;
	}

	public void DrawLineFromPathDistance(float distance, bool adjustBoxCollider = true) {
		// Mirrors x when flipped; the triangle order below is swapped too, so the faces keep the
		// same winding relative to the camera.
		float flipVerticesAdjustment = flipped ? 1 : -1;

		// The bottom cap grows with distance up to one width. Example: width 1, distance 0.5 puts
		// vertex 0 at y -0.5, vertices 3 and 4 at y 0.5, and vertex 5 at y 1.5.
		vertices[0] = new Vector3(-width * .5f * flipVerticesAdjustment, -width * Mathf.Clamp(distance, 0, width), 0f);
		vertices[1] = new Vector3(-width * .5f * flipVerticesAdjustment, 0f, 0f);
		vertices[2] = new Vector3(width * .5f * flipVerticesAdjustment, 0f, 0f);
		
		vertices[3] = vertices[1];
		vertices[4] = vertices[2];
		vertices[5] = new Vector3(width * .5f * flipVerticesAdjustment, width, 0f);

		// The UVs split the texture into thirds: bottom cap, body and top cap. Vertices 1-2 and
		// 3-4 share positions at distance 0 but sample different rows.
		uvs[0] = new Vector2(.01f, .01f);
		uvs[1] = new Vector2(.01f, .3333333f);
		uvs[2] = new Vector2(.99f, .3333333f);
		
		uvs[3] = new Vector2(.01f, .6666666f);
		uvs[4] = new Vector2(.99f, .6666666f);
		uvs[5] = new Vector2(.99f, .99f);

		triangles[0] = 0;
		triangles[1] = 	flipped ? 1 : 2;
		triangles[2] = 	flipped ? 2 : 1;
		triangles[3] = 2;		
		triangles[4] = 	flipped ? 1 : 3;		
		triangles[5] = 	flipped ? 3 : 1;
		triangles[6] = 2;		
		triangles[7] = flipped ? 3 : 4;		
		triangles[8] = flipped ? 4 : 3;
		triangles[9] = 3;		
		triangles[11] = flipped ? 4 : 5;		
		triangles[10] = flipped ? 5 : 4;
		
		// Negative distances are treated as zero for the stretch and the collider.
		distance = Mathf.Max(distance, 0f);

		vertices[3] = vertices[3] + distance * Vector3.up;
		vertices[4] = vertices[4] + distance * Vector3.up;
		vertices[5] = vertices[5] + distance * Vector3.up;
		
		if(adjustBoxCollider && boxCollider != null) {
			// The collider covers only the body, from y 0 to distance, centred halfway along it.
			boxCollider.center = new Vector3(0f, distance * .5f, 1f);
			boxCollider.size = new Vector3(width, distance, 1f);
		}
		
		// At distance 0 the mesh is left unchanged; callers rely on alpha to hide it.
		if(distance > 0f) {
  		UpdateMesh();		
		}
	}

	void UpdateMesh() {
		Mesh mesh = meshFilter.mesh;
		mesh.Clear();
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}
	
	public void Fade(bool fadeIn) {
		// Collapses the line to zero length before fading.
		DrawLineFromPathDistance(0f);
		StartCoroutine(FadeHelper(fadeIn));
	}
	
	private IEnumerator FadeHelper(bool fadeIn) {
		float duration = 0.15f;
		float timer = 0f;
		
		// The renderer is enabled up front so a fade-in that starts at alpha 0 still runs.
		renderer.enabled = true;
		alpha = fadeIn ? 0.0f : 1.0f;
		
		while(timer < duration) {
			// Alpha moves linearly with elapsed time, then is snapped to its end value after the
			// loop.
			alpha = fadeIn ? timer / duration : 1.0f - (timer / duration);
			timer += Time.deltaTime;
			yield return null;
		}
		
		alpha = fadeIn ? 1.0f : 0.0f;
		
		if(!fadeIn) {
			renderer.enabled = false;
		}
	}
}

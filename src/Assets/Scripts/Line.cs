/*
 * Draws a flat strip along local +y that grows to a given distance. DrawLineFromPathDistance
 * rebuilds a small mesh with a cap triangle below the origin, a body quad whose top edge moves up
 * by the distance and, when hasAngledEnd is set, an angled tip. The vertex, uv and triangle arrays
 * are allocated once in Awake and rewritten on each draw, and the box collider is resized to
 * match. The color setter turns the renderer off at zero alpha, and Fade animates alpha over 0.15
 * s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent (typeof(MeshFilter))]
public class Line : MonoBehaviour
{
	private Vector3[] vertices;
	private Vector2[] uvs;
	private int[] triangles;
	public float width = 1;

	private MeshFilter meshFilter;
	private BoxCollider boxCollider;

	public float length;
	private bool hasAngledEnd = true;
	
	public bool flipped;
	
	public Color color
	{
		get
		{
			return renderer.material.color;
		} 
		set
		{
			// Zero alpha disables the renderer and any positive alpha re-enables it, so alpha
			// changes also control visibility.
			if(value.a == 0f)
			{
				renderer.enabled = false;
			}
			if(!renderer.enabled && value.a > 0f)
			{
				renderer.enabled = true;
			}
			renderer.material.color = value;
		}
	}
	
	public Vector3 hue
	{
		get
		{
			return new Vector3(color.r, color.g, color.b);
		}
		set
		{
			color = new Color(value.x, value.y, value.z, color.a);
		}
	}
	
	public float alpha
	{
		get
		{
			return color.a;
		}
		set
		{
			color = new Color(color.r, color.g, color.b, value);
		}
	}

	void Awake()
    {
		meshFilter = gameObject.GetComponent<MeshFilter>();
		boxCollider = gameObject.GetComponent<BoxCollider>();

        renderer.enabled = false;

		if (hasAngledEnd)
		{
			vertices = new Vector3[6];
			uvs = new Vector2[6];
			triangles = new int[12];
		}
		else
		{
			vertices = new Vector3[5];
			uvs = new Vector2[5];
			triangles = new int[9];
		}
	}

    void OnDestroy()
    {
        // Destroys the per-object material instance created by reading renderer.material.
        DestroyImmediate(renderer.material);
    }
	
	public void StartLine()
    {
        renderer.enabled = true;
		Fade(true);
    }
	
	public void Hide()
	{
		if(meshFilter != null)
		{
			DrawLineFromPathDistance(0, true);
		}
		alpha = 0f;
	}
	
	public void DrawLineFromPathDistance(float distance, bool adjustBoxCollider = true)
    {
		// flipped mirrors the x of the cap point and the tip, so the angled ends slant the other
		// way.
		float widthDir = flipped ? 1f : -1f;
		
        vertices[0] = new Vector3(-width * 0.5f * widthDir, -width, 0);
        vertices[1] = new Vector3(-width * 0.5f, 0, 0);
        vertices[2] = new Vector3(width * 0.5f, 0, 0);
        vertices[3] = vertices[1];
        vertices[4] = vertices[2];
		
		if (hasAngledEnd)
		{
        	vertices[5] = new Vector3(width * 0.5f * widthDir, width, 0);
		}

        // The texture is split into three bands: cap 0–1/3, body 1/3–2/3 and tip 2/3–1. Only the
        // middle band stretches as the line grows.
        uvs[0] = new Vector2(.01f, .01f);
        uvs[1] = new Vector2(.01f, .3333333f);
        uvs[2] = new Vector2(.99f, .3333333f);
        uvs[3] = new Vector2(.01f, .6666666f);
        uvs[4] = new Vector2(.99f, .6666666f);
		
		if (hasAngledEnd)
		{
			uvs[5] = new Vector2(.99f, .99f);
		}
		
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 2;
        triangles[4] = 1;
        triangles[5] = 3;

        triangles[6] = 2;
        triangles[7] = 3;
        triangles[8] = 4;
		
		if (hasAngledEnd)
		{
       		triangles[9] = 3;
        	triangles[11] = 4;
        	triangles[10] = 5;
		}

        // With length 8, a distance of 10 draws 8; the top vertices and tip are raised by the
        // clamped distance.
        distance = Mathf.Clamp(distance, 0f, length);
        vertices[3] += distance * Vector3.up;
        vertices[4] += distance * Vector3.up;
		
		if (hasAngledEnd)
		{
        vertices[5] += distance * Vector3.up;
		}



        if (adjustBoxCollider && boxCollider != null) {
            boxCollider.center = new Vector3(0, distance  * .5f, 1);
            boxCollider.size = new Vector3(width, distance, 1);
        }

        // At distance 0 the mesh is not rewritten, so Hide relies on alpha 0 to hide it.
        if (distance > 0) {
            UpdateMesh();
        }
    }
	
	private void UpdateMesh()
    {
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }
	
	public void Fade(bool fadeIn)
	{
		DrawLineFromPathDistance(0, true);
		StartCoroutine(FadeHelper(fadeIn));
	}
	
	private IEnumerator FadeHelper(bool fadeIn)
	{
		float duration = .15f;
		float timer = 0;
		renderer.enabled = true;
		alpha = fadeIn ? 0f : 1f;
		// The alpha is set after the loop so it ends exactly at 1 or 0 whatever the frame timing;
		// fading out then disables the renderer.
		while(timer < duration)
		{
			alpha = fadeIn ? timer/duration : 1f - timer/duration;
			timer += Time.deltaTime;
			yield return null;
		}
		alpha = fadeIn ? 1f : 0f;
		if(!fadeIn)
		{
			renderer.enabled = false;
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue - new Color(0,0,0,.5f);
		Gizmos.DrawCube(transform.position + transform.up * length * transform.lossyScale.y * .5f, transform.rotation * new Vector3(width * transform.lossyScale.x, length * transform.lossyScale.y, .001f));
	}
}

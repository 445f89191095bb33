/*
 * Wraps the renderer's material colour with hue, alpha and text accessors, and runs timed alpha
 * fades as a named coroutine. The color setter disables the renderer at zero alpha, so fully
 * transparent meshes are not drawn.
 */
using UnityEngine;
using System.Collections;

public class EffectsMesh : MonoBehaviour
{
	private float fadeEndAlpha = 0;
	private float delay = 0;
	
	public Color color 
	{
		//not efficient, but will work for a sloppy prototype
		get
		{
			return renderer.material.color;
		}
		set 
		{
            if(value.a == 0)
            {
                renderer.enabled = false;
            }
			// The renderer is turned back on only when going from zero to visible, e.g. alpha 0 to
			// 0.2. A change between two nonzero alphas leaves it as it is.
			if(renderer.material.color.a == 0 && value.a > 0)
			{
				renderer.enabled = true;
			}
			renderer.material.color = value;
		}
	}
	public Vector3 hue 
	{ 
		get {return new Vector3(color.r,color.g,color.b);} 
		set {color = new Color(value.x,value.y,value.z,color.a);} 
	}
	public float alpha 
	{
		get {return color.a;}
		set {color = new Color(color.r,color.g,color.b,value);}
	}
	
	public string Text
	{
		get
		{
			//exposing the text mesh for some simple stuff
		    TextMesh mesh = gameObject.GetComponent<TextMesh>();
		    if(mesh != null)
		    {
		        return mesh.text;
		    }
		    return null;
		}
		
		set
		{
		    TextMesh mesh = gameObject.GetComponent<TextMesh>();
		    if(mesh != null)
		    {
		        mesh.text = value;
		    }
		}
	}

	public void Hide()
	{
		if(alpha != 0f)
		{
			alpha = 0f;
		}
	}

	public void FadeIn(float duration)
	{
		Fade(1f,duration);
	}

	public void FadeOut(float duration)
	{
		Fade(0f,duration);
	}
	
	public void Fade(float endAlpha, float duration) 
	{
		delay = 0f;
		fadeEndAlpha = endAlpha;
		// Stopping by name lets a new fade replace a running one; this works because the coroutine
		// was also started by its string name.
		StopCoroutine("FadeHelper");
		StartCoroutine("FadeHelper", duration);
	}
	
	public void Fade(float endAlpha, float duration, float startDelay) 
	{
		delay = startDelay;
		fadeEndAlpha = endAlpha;
		StopCoroutine("FadeHelper");
		StartCoroutine("FadeHelper", duration);
	}
	
	private IEnumerator FadeHelper(float duration) 
	{
		// The start alpha is read when the coroutine begins, before the delay. With duration 0 the
		// loop is skipped and alpha jumps straight to fadeEndAlpha.
		float startAlpha = alpha;
		float timer = 0f;
		
		while(timer < delay) 
		{
			yield return null;
			timer += Time.deltaTime;
		}
		
		delay = 0f;
		timer = 0f;
		while(timer < duration) {
			//ANIMATE THAT GUY!
			alpha = Mathf.Lerp(startAlpha, fadeEndAlpha, timer / duration);
			timer += Time.deltaTime;
			yield return null;
		}
		
		alpha = fadeEndAlpha;
		
	}
    
    private void OnDestroy()
    {
        DestroyImmediate(renderer.material);
    }    
}

/*
 * Pulses the attached EffectsMesh's scale in a repeating two-second cycle: half a second growing
 * by up to 0.2 on each axis, half a second shrinking back, then one second at rest. Every frame
 * offsets from the resting scale that Start records.
 */
using UnityEngine;

[RequireComponent (typeof (EffectsMesh))]
public class ConstantBlooper : MonoBehaviour {
	private EffectsMesh bloopSquare;
	private Vector3 startScale;
	private float timer = 0;
	
	private float scaleFactor = 0.2f;
	
	
	
	// Use this for initialization
	void Start () {
		bloopSquare = GetComponent<EffectsMesh> ();
		startScale = bloopSquare.transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
        float growTime = 1.0f;
        float pauseTime = 1.0f;

        if (timer < growTime * 0.5f) //sinerp up
		{
			// With timer at 0.25 the fraction is 0.5, halfway through the rise.
			float fraction = ((timer * 2) / growTime);
			bloopSquare.transform.localScale = startScale + Vector3.one * Mathfx.Sinerp(0, scaleFactor, fraction);
			timer += Time.deltaTime;
		}
		else if (timer < growTime) //coserp down
		{
			// With timer at 0.75 the fraction is 0.5, halfway through the fall.
			float fraction = ((timer * 2) / growTime) - 1;
			bloopSquare.transform.localScale = startScale + Vector3.one * Mathfx.Coserp(scaleFactor, 0, fraction);
			timer += Time.deltaTime;
		}
		else if (timer < growTime + pauseTime)
		{
			bloopSquare.transform.localScale = startScale;
			timer += Time.deltaTime;
		}
		else
		{
			timer = 0;
		}
	}
}

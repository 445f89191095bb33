/*
 * A min-max pair: Lerp maps t, clamped to 0..1 by Mathf.Lerp, onto the range, and Clamp pins a
 * value inside it.
 */
using UnityEngine;

/// <summary>
/// A range of floats.
/// </summary>
[System.Serializable]
public struct Rangef
{
	public float min;
	public float max;

	public Rangef(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float Lerp(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	public float Clamp(float value)
	{
		return Mathf.Clamp(value, min, max);
	}
}

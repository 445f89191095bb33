/*
 * Eases a vector from start to end by running the same-named Mathfx function on x, y and z
 * separately, all with one shared value, so each component follows that curve on its own.
 */
using UnityEngine;

/// <summary>
/// Mathfx's easing lerps, on each component of a vector.
/// </summary>
public static class Vector3x
{
	public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Mathfx.Hermite(start.x, end.x, value), Mathfx.Hermite(start.y, end.y, value), Mathfx.Hermite(start.z, end.z, value));
	}

	public static Vector3 Sinerp(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Mathfx.Sinerp(start.x, end.x, value), Mathfx.Sinerp(start.y, end.y, value), Mathfx.Sinerp(start.z, end.z, value));
	}

	public static Vector3 Coserp(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Mathfx.Coserp(start.x, end.x, value), Mathfx.Coserp(start.y, end.y, value), Mathfx.Coserp(start.z, end.z, value));
	}
}

/*
 * Groups text meshes so they can be hidden or faded together in one call.
 */
using UnityEngine;

public class TutorialInstance : MonoBehaviour {
	public EffectsMesh[] meshes;
	
	public void Hide() {
		foreach(EffectsMesh mesh in meshes) {
			mesh.Hide();
		}
	}
	
	public void Fade(float endAlpha, float duration = 0) {
		foreach(EffectsMesh mesh in meshes) {
			mesh.Fade(endAlpha, duration);
		}
	}
}

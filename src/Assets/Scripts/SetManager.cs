/*
 * Holds the inspector-filled array of Set assets that NavigationManager indexes, reached through a
 * lazily cached scene lookup.
 */
using UnityEngine;

public class SetManager : MonoBehaviour
{	
	private static SetManager s_Instance = null;
	public static SetManager Instance {
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(SetManager)) as SetManager;
				if (s_Instance == null) {
					Debug.Log("Error: There needs to be exactly one SetManager in the scene.");
				}
			}
			return s_Instance;
		}
	}
	
	public Set[] sets;
}

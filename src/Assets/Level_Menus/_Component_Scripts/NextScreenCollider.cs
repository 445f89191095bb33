/*
 * A marker component with no behavior that requires a Collider on its object.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class NextScreenCollider : MonoBehaviour {
	
}

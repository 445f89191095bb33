/*
 * When an object tagged NavLine enters the trigger, or leaves it when fireOnExit is set, this
 * raises the static TransitionForward or TransitionBack action with the target and velocity. All
 * instances share these static actions, and nothing is raised when no handler is attached.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TransitionCollider : MonoBehaviour {
    public Transform targetCameraPosition;
    public float velocity;
    public bool fireOnExit;

	public static System.Action<Transform, float> TransitionForward;
	public static System.Action<Transform, float> TransitionBack;

    private class CameraMovement {
        public Transform transitionTo;
    }
    
    void OnTriggerEnter(Collider collider) {
        if(collider.tag != "NavLine")
            return;
        
        // fireOnExit makes enter and exit exclusive: one collider either moves forward on enter or
        // back on exit.
        if(!fireOnExit && TransitionForward != null) {
            TransitionForward(targetCameraPosition, velocity);
        }
    }
    
    void OnTriggerExit(Collider collider) {
        if(collider.tag != "NavLine")
            return;
        
        if(fireOnExit && TransitionBack != null) {
            TransitionBack(targetCameraPosition, velocity);
        }
    }
}

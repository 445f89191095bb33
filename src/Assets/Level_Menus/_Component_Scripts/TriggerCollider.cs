/*
 * Forwards Unity trigger enter and exit to optional Action callbacks without checking which
 * collider touched it, and skips any callback left unset.
 */
using UnityEngine;

public class TriggerCollider : MonoBehaviour {
    public System.Action OnTriggerEntered;
    public System.Action OnTriggerExited;
    
    void OnTriggerEnter(Collider collider) {
        if(OnTriggerEntered != null)
            OnTriggerEntered();
    }
    
    void OnTriggerExit(Collider collider) {
        if(OnTriggerExited != null)
            OnTriggerExited();
    }
}

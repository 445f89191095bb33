/*
 * Slides the camera in x and y toward a Transition's target at the given speed while keeping its
 * own z, using a sine-eased coroutine. A new Transition stops any running move and starts again
 * from the current position.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class CameraMover : MonoBehaviour {
    public bool isMoving;
    
    #region External Methods
    public void Transition(Transition cameraMovement)
    {
        if(isMoving) {
            // Stopping by name works only because the coroutine is started with the string
            // overload below.
            StopCoroutine("TransitionHelper");
            isMoving = false;
        }
        
        StartCoroutine("TransitionHelper", cameraMovement);
    }
    #endregion
    
    #region Coroutines
    IEnumerator TransitionHelper(Transition cameraMovement)
    {   
        isMoving = true;
        Vector3 startPos = transform.position;
        Vector3 endPos = new Vector3(cameraMovement.transformTo.position.x, cameraMovement.transformTo.position.y, transform.position.z);
        
        float startTime = Time.time;
        // The duration is distance over velocity: 10 units at velocity 5 takes 2 seconds. At zero
        // distance, endTime equals startTime, so the loop is skipped and the camera snaps.
        float endTime = startTime + Vector3.Distance(endPos, startPos) / cameraMovement.velocity;
        float now = startTime;
        
        while(now < endTime) {
            transform.position = Vector3x.Sinerp(startPos, endPos, (now - startTime) / (endTime - startTime));
                
            yield return null;
            now = Time.time;
        }
        
        // Snaps to the exact end, because the last frame's fraction is below 1.
        transform.position = endPos;
        isMoving = false;
    }
    #endregion
}

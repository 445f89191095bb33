/*
 * A cursor that eases toward a point set by SetTarget and fades its material alpha toward a target
 * value each frame. Passing Vector3.zero means hide: the cursor heads for the world point under
 * the screen centre and fades to transparent, while any other point makes it fully opaque.
 */
using UnityEngine;

public class ControllerCursor : MonoBehaviour 
{
    /// <summary>
    /// World units per second, passed to MoveTowards.
    /// </summary>
    private static float movementSpeed = 50f;
    /// <summary>
    /// Alpha change per second, so a full fade from 0 to 1 takes one second.
    /// </summary>
    private static float fadeSpeed = 1f;
    private float targetAlpha;
    
    private Vector3 targetPosition = Vector3.zero;
    private Vector3 GetScreenCenter() 
    {
        if(Camera.main == null)
        {
            return Vector3.zero;
        }
      Vector3 middle = new Vector3( Camera.main.pixelWidth / 2f, Camera.main.pixelHeight / 2f, 0 );
      return Camera.main.ScreenToWorldPoint(middle);
    }
    
    public void SetTarget(Vector3 newPos) 
    {
        // A zero argument stores the screen-centre point, not zero, so repeating
        // SetTarget(Vector3.zero) does not return early here.
        if(targetPosition == newPos) { return; }
        if(newPos == Vector3.zero) 
        {
            targetPosition = GetScreenCenter();
        } else 
        {
            targetPosition = newPos;
        }
        
        if(newPos == Vector3.zero) 
        {
            targetAlpha = 0f;
        } else
        {
            targetAlpha = 1f;
        }
        
    }
    
    
    private void Start() 
    {
        renderer.material.color = new Color(1f, 1f, 1f, 0f);
    }
    
    private void OnDestroy()
    {
        DestroyImmediate(renderer.material);
    }
    
    private void Update() 
    {
        if(transform.position != targetPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, movementSpeed*Time.deltaTime);
        }
        
        if(renderer.material.color.a != targetAlpha) 
        {
            Color col = renderer.material.color;
            col.a = Mathf.MoveTowards(col.a, targetAlpha, fadeSpeed*Time.deltaTime);
            renderer.material.color = col;
        }
    }
}

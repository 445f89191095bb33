using UnityEngine;
using System.Collections.Generic;

//Any object in the world space can be a subclass of control.
public abstract class Control : MonoBehaviour 
{
	public bool isActive = true;

    public bool IsActive 
    {
        get { return isActive; }
        set { isActive = value; }
    }
    
    //Track the finger id, so we know whether we're the one who's interesting in this "click"
    public int fingerID;
    public bool isPressed;
    
    //Fading
    public enum FadeState {None, FadeIn, FadeOut};
    private FadeState currentFadeState = FadeState.None;
    private float fadeTimer;
    private float fadeDuration;
	private List<GameObject> fadeChildren;
	
    #region Mono lifecycle functions
    public virtual void OnEnable() 
    {
        // The control gets move and end events only while enabled. OnTouchBegin is not hooked
        // here. Subclasses that override OnEnable or OnDisable must call base to keep this
        // pairing.
        TouchRecorder.OnTouchMove += OnTouchMove;
        TouchRecorder.OnTouchEnd += OnTouchEnd;
    }
    
    public virtual void OnDisable() 
    {
        // Unsubscribing here stops the static events from calling disabled or destroyed controls.
        TouchRecorder.OnTouchMove -= OnTouchMove;
        TouchRecorder.OnTouchEnd -= OnTouchEnd;
    }
    
	//Destroy the renderer if we have a unique material
	private void OnDestroy()
	{
		//destroy all child materials
		if(fadeChildren != null)
		{
			// fadeChildren is null until Fade has run once. It holds the material copies created
			// by reading .material during fades.
			foreach(GameObject child in fadeChildren)
			{
				if(child.renderer != null)
				{
					DestroyImmediate(child.renderer.material);
				}
			}
		}
		
		//destroy the main material
	 	if(this.renderer != null) 
        {
            DestroyImmediate(renderer.material);
        }   
	}
    
    //Update the fade once everything has been adjusted.
	private void LateUpdate()
	{
	    //we're fading yo!
	    if(currentFadeState != FadeState.None)
	    {
	        // Runs in LateUpdate so the fade alpha is applied after any Update changes made in the
	        // same frame.
	        FadeUpdate(currentFadeState == FadeState.FadeIn);
	    }
	}
    #endregion
    
    //Fading
	
	//public function for beginning a fade
    public void Fade(float duration, bool fadeIn)
    {
        // Every call restarts the timer and rebuilds the child list. The alpha jumps to 0 (fade
        // in) or 1 (fade out) rather than continuing from its current value.
        fadeTimer = 0;
        fadeDuration = duration;
        currentFadeState = fadeIn ? FadeState.FadeIn : FadeState.FadeOut;
        
        fadeChildren = new List<GameObject>();
        // GetAllChildren adds descendants only, never this object itself.
        GetAllChildren(ref fadeChildren, gameObject);
        
        //just a quick note: if you're animating a control, you'll want the setup to be the object
        //will a bunch of children. Normally, an animated button would have the collider and renderer
        //be different objects, since you'd only want the clickable area over the button where the padding would have. 
        //If you didn't do that, you couldn't click on the padding.
        //So in the animation case, I look to see if we have a renderer here and add "self" to be animated too
        if(renderer != null)
        {
            // Added after the descendants so that a renderer on the root fades with them.
            fadeChildren.Add(gameObject);
        }
        
        foreach(GameObject child in fadeChildren)
        {
            if(child.renderer != null)
            {
                // Renderers are switched on for both directions so a fade-out is visible. They are
                // switched off only when a fade-out finishes.
                child.renderer.enabled = true;
            }
        }
    }    

    //Animates all the children fading into visibility
    void FadeUpdate(bool fadeIn)
    {
        fadeTimer += Time.deltaTime;
        // This branch runs before any division. A duration of 0, the default for Activate and
        // Deactivate, therefore snaps the alpha to 1 or 0 on the first LateUpdate.
        if(fadeTimer >= fadeDuration)
        {
            currentFadeState = FadeState.None;
            
            foreach(GameObject child in fadeChildren)
            {
                if(child.renderer != null)
                {
                    Color fadeColor = child.renderer.material.color;
                    fadeColor.a = fadeIn ? 1 : 0;
                    child.renderer.material.color = fadeColor;
                }
            }
            
            foreach(GameObject child in fadeChildren)
            {
                if(child.renderer != null)
                {
                    child.renderer.enabled = fadeIn;
                }
            }
        }

        else //fade
        {
            // Example: with duration 2 and timer 0.5, a fade in gives alpha 0.25 and a fade out
            // gives 0.75.
            float newColorAlpha = fadeIn ? fadeTimer / fadeDuration : 1 - (fadeTimer / fadeDuration);
            foreach(GameObject child in fadeChildren)
            {
                if(child.renderer != null)
                {
                    Color fadeColor = child.renderer.material.color;
                    fadeColor.a = newColorAlpha;
                    child.renderer.material.color = fadeColor;
                }
            }
        }
    }
    
    //Event drivers.
    public virtual void OnTouchBegin(TouchRecorder.TouchRecord touchRecord) 
    {
        // An inactive control never records a finger, so it never becomes pressed.
        if(!isActive) 
        {
            return;
        }
        fingerID = touchRecord.fingerID;
        isPressed = true;
    }
    
    public virtual void OnTouchMove(TouchRecorder.TouchRecord touchRecord) 
    {
        if(!isPressed) 
        {
            return;
        }
        
        if(!isActive) 
        {
            return;
        }
        
        if(fingerID != touchRecord.fingerID) 
        {
            return;
        }
        
    }
    
    //Only pay attention to touches that are left and were score as a click.
    public virtual void OnTouchEnd(TouchRecorder.TouchRecord touchRecord) 
    {
        if(!isPressed) 
        {
            return;
        }
        
        if(!isActive) 
        {
            return;
        }
        
        if(fingerID != touchRecord.fingerID) 
        {
            return;
        }
        
        // Only the finger that started the press can clear isPressed.
        isPressed = false;
    }
	
	//Control activation
	public virtual void Activate(float time = 0) 
	{
		//fade in
		if(currentFadeState != FadeState.FadeIn)
		{
		    // Once a fade completes the state returns to None. Activating a control that is
		    // already visible therefore fades it in again from alpha 0.
		    Fade(time, true);
		}
		
		
	    //Make sure there is a collider and active it. 
		if(collider != null) 
		{
			// The collider must be enabled for IsTouching's raycast to hit.
			collider.enabled = true;
		}
		
		isActive = true;
	}
		
	public virtual void Deactivate(float time = 0f) 
	{
		//fade out
		if(currentFadeState != FadeState.FadeOut)
		{
		    Fade(time, false);
		}
		
		
	    //Make sure there is a collider and deactivate it
		if(collider != null) 
		{
			// With the collider disabled, IsTouching cannot hit this control.
			collider.enabled = false;
		}
		
		isActive = false;
	}
	
	//gets all children of object recursively
	private void GetAllChildren(ref List<GameObject> list, GameObject o)
	{
	    if(list == null) { list = new List<GameObject>(); }
	    
	    foreach(Transform child in o.transform)
	    {
	        // Depth-first order: each child is followed by its own descendants.
	        list.Add (child.gameObject);
	        GetAllChildren(ref list, child.gameObject);
	    }
	}
	
	
    //Actual stuff
    public bool IsTouching(TouchRecorder.TouchRecord touchRecord) 
    {
        RaycastHit hit;
        // Needs at least one recorded touch and uses the latest touch's screen position.
        Ray ray = Camera.mainCamera.ScreenPointToRay(touchRecord[touchRecord.touches.Count-1].position);
        //Will not detect if a touch goes through a control and continues on to hit something on the other side: I hacked it to max.
        return collider.Raycast(ray, out hit, float.MaxValue);
    }
	//In world coordinates from this touch.
    public Vector3 GetWorldPositionOfTouch(float worldDepth, TouchRecorder.TouchRecord touchRecord) 
    {
        //Behind center should be zero
        Ray ray = Camera.mainCamera.ScreenPointToRay(touchRecord[touchRecord.touches.Count-1].position);
        //Reset It
        ray.origin = Quaternion.Inverse(Camera.mainCamera.transform.rotation)*ray.origin;
        // Rotating the ray by the inverse camera rotation expresses it in camera-aligned axes. The
        // camera position is not subtracted.
        ray.direction = Quaternion.Inverse(Camera.mainCamera.transform.rotation)*ray.direction;
        
        //This is the distance from ray origin to front plane. 
        float distanceToFrontPlane = RayPlaneIntersectionDistance(ray, Vector3.back, Quaternion.Inverse(Camera.mainCamera.transform.rotation)*Vector3.forward*worldDepth);

       // The hit point lies on the plane at worldDepth along the camera's forward. It is rotated
       // back into world axes.
       return (Camera.mainCamera.transform.rotation * (ray.origin + ray.direction*distanceToFrontPlane));
    }

    
    //Plane Ray intersection stuff.
    private float RayPlaneIntersectionDistance(Ray ray, Vector3 planeNormal, Vector3 arbPointOnPlane) 
    {
        // Signed distance along the ray to the plane. A ray parallel to the plane divides by zero.
        return Vector3.Dot(arbPointOnPlane - ray.origin, planeNormal) / Vector3.Dot(ray.direction, planeNormal);        
    }
	
	//Force a touch ending
	public abstract void TriggeredByController();
}

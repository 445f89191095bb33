/*
 * A tap button. A touch that begins on it tints its material to pressedColor. When the same finger
 * lifts while still over the collider, the button sends the message named by function to
 * controller, and releasing restores normalColor. A controller trigger sends the message directly,
 * with no touch checks.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(BoxCollider))]
public class Button : Control 
{
    public GameObject controller;
    public string function;
    
    public Color normalColor = Color.white;
    public Color pressedColor = Color.white;
    
    //Destroy yourself if you have an individual material.
    private void OnDestroy() 
    {
        if(renderer != null) 
        {
            // Reading renderer.material gives this object its own material copy, so that copy is
            // destroyed here with the object.
            DestroyImmediate(renderer.material);
        }    
    }
    
    //Activate when you have the active finger.
    public override void OnTouchBegin(TouchRecorder.TouchRecord touchRecord) 
    {
        base.OnTouchBegin(touchRecord);
        
        if(!IsActive) 
        {
            return;
        }
            
        if(renderer != null) 
        {
            renderer.material.color = pressedColor;
        }
    }
    
    //Activate the function.
    public override void OnTouchEnd(TouchRecorder.TouchRecord touchRecord) 
    {
        if(!isPressed) 
        {
            return;
        }
        
        if(!IsActive) 
        {
            return;
        }
        
        if(fingerID != touchRecord.fingerID) 
        {
            return;
        }
		
        // IsTouching raycasts from the touch's latest position. Dragging off the button before
        // lifting therefore sends no message, but the colour is still restored.
        if(IsTouching(touchRecord)) 
        {
            controller.SendMessage(function);
        }
        
        if(renderer != null) 
        {
            renderer.material.color = normalColor;
        }
    }
    
    public override void TriggeredByController() 
    {
        controller.SendMessage(function);
    }
}

/*
 * Forwards a controller trigger to linkedControl. If none is set, it logs an error with this
 * object as context.
 */
using UnityEngine;

public class ControllerTarget : MonoBehaviour 
{
	
	
    public void Trigger() 
    {
		if(linkedControl == null) 
		{
			Debug.LogError("ControllerTarget " + name + " has no linkedControl", gameObject);
			return;
		}
        linkedControl.TriggeredByController();
    }
	
    public Control linkedControl;
}

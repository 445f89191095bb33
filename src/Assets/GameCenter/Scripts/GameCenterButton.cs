/*
 * A one-shot Control: the first touch or controller trigger destroys its whole game object. The
 * two handlers only log the outcome of player authentication.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class GameCenterButton : Control {
	
#region Mono lifecycle functions

    public override void OnEnable() 
    {
        base.OnEnable();
    }
    
    public override void OnDisable() 
    {
        base.OnDisable();
    }
#endregion
	
#region Event handlers

    void OnPlayerAuthenticated() {
        Debug.Log("Yay! Player authenticated.");
    }

    void OnPlayerFailedToAuthenticate(string message) {
        Debug.LogWarning("Player failed to authenticate: " + message);
    }

#endregion

    public override void OnTouchBegin(TouchRecorder.TouchRecord touchRecord) 
    {
        base.OnTouchBegin(touchRecord);
        // This runs even when the control is inactive, because the base method's early return does
        // not stop the override.
        Destroy (this.gameObject);
    }
	
	public override void TriggeredByController() 
	{
		Destroy (gameObject);
	}
}

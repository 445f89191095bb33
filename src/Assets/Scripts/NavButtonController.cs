/*
 * Drives the in-level navigation bar: a frame plus Button transforms whose function strings route
 * to Restart, ReturnArrow, Exit, Hint and similar methods. Initialize must run before AnimateIn,
 * because it records the local home positions the slide-in targets. It also hides the return
 * arrow, and hides the hint button on a tutorial lattice during normal play. Later coroutines
 * cross-fade between the normal buttons and the return arrow, or fade all buttons out. They write
 * alpha to each renderer's material and set Button.IsActive to match visibility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NavButtonController : MonoBehaviour 
{

    #region Public, holds relative reference to nav buttons and their home position
    public Transform[] buttons;
    public Transform frame;
    #endregion
    #region Private
    Vector3[] buttonHomePosition;
    Vector3 frameHomePosition;
    bool allowRestart;
    #endregion
   
   /// <summary>
   /// Each renderer.material access creates a per-object copy, so the copies for the buttons, the
   /// frame's direct children and this object are destroyed here.
   /// </summary>
   private void OnDestroy()
   {
        foreach(Transform t in buttons)
        {
            DestroyImmediate(t.renderer.material);
        }
        
        foreach(Transform t in frame)
        {
            DestroyImmediate(t.renderer.material);
        }
        
        if(this.renderer != null)
        {
            DestroyImmediate(this.renderer.material);
        }
   }

    public void Restart()
    {
        
        // A LevelEditorManager instance means the level editor is running, so the restart goes
        // there instead of to NavigationManager.
        if (LevelEditorManager.Instance == null)
        {
            NavigationManager.Instance.RestartLattice();
        }
        else
        {
            LevelEditorManager.Instance.RestartLattice();
        }
    }
    
    public void ReturnArrow()
    {
        // Only the Hint and Tutorial screen types are closed, each through its own NavOut. On any
        // other screen the return arrow does nothing.
        switch(NavigationManager.Instance.CurrentScreen().screenType)
        {
            case NavigationManager.ScreenType.Hint:
                (NavigationManager.Instance.CurrentScreen() as HintsUI).NavOut();
                break;
            case NavigationManager.ScreenType.Tutorial:
                (NavigationManager.Instance.CurrentScreen() as TutorialScreen).NavOut();
                break;
            default:
                break;
        }
    }
    
    #region Exit and Hint
    public void Exit()
    {
        //Temp fix so camera doesn't go all over the place
        GameObject dummyTransform = GameObject.Find("Dummy Camera Transform");
        
        if(dummyTransform == null)
        {
            dummyTransform = new GameObject("Dummy Camera Transform");
        }
        
        dummyTransform.transform.position = transform.parent.position;
        
        // The back transition starts with no delay at velocity 1; Hint uses velocity 10.
        Transition t = new Transition();
		t.transformTo = dummyTransform.transform;
		t.animateInDelay = 0f;
		t.velocity = 1f; 
		
        NavigationManager.Instance.Back(t);
        
        //Analytics
		Hashtable dimensions = new Hashtable ();
		dimensions.Add( "Set Index", NavigationManager.currentSetIndex );
		dimensions.Add( "Wave Index", NavigationManager.currentWaveIndex );
		dimensions.Add( "Lattice Index", NavigationManager.currentLatticeIndex );
		// The hint and undo counts come from the parent's LatticeInstance, so this expects the bar
		// to sit directly under one.
		dimensions.Add( "Hints Used", transform.parent.GetComponent<LatticeInstance> ().NumberOfHintsUsed );
		dimensions.Add( "Undos Used", transform.parent.GetComponent<LatticeInstance> ().NumberOfUndos );
		Analytics.LogEvent( "Exit Level", dimensions );
    }
    
    public void Hint()
    {
        //Temp fix so camera doesn't go all over the place
        GameObject dummyTransform = GameObject.Find("Dummy Camera Transform");
        
        if(dummyTransform == null)
        {
            dummyTransform = new GameObject("Dummy Camera Transform");
        }
        
        // The camera target is offset 3.25 up and 3.25 right of the parent before the hint screen
        // opens.
        dummyTransform.transform.position = transform.parent.position + new Vector3(3.25f, 3.25f, 0);
		
		Transition t = new Transition();
		t.animateInDelay = 0f;
		t.velocity = 10f; 
		t.transformTo = dummyTransform.transform;
        
        NavigationManager.Instance.OpenScreen(NavigationManager.ScreenType.Hint, t);
    }
	
	
	#endregion
    public void Initialize() 
    {
        // allowRestart stays false until the slide-in coroutine completes.
        allowRestart = false;

        frameHomePosition = frame.localPosition;
        
        // Home positions are indexed like buttons, so AnimateIn can pair buttons[i] with
        // buttonHomePosition[i].
        buttonHomePosition = new Vector3[buttons.Length];
        for (int i = 0; i < buttons.Length; i++ ) 
        {
            buttonHomePosition[i] = buttons[i].localPosition;

            // The return arrow starts inactive and fully transparent, keeping its RGB;
            // SwapToReturnButton later fades it in.
            if (buttons[i].GetComponent<Button>().function == "ReturnArrow") 
            {
                buttons[i].GetComponent<Button>().IsActive = false;
                buttons[i].renderer.material.color = new Color(
                    buttons[i].renderer.material.color.r,
                    buttons[i].renderer.material.color.g,
                    buttons[i].renderer.material.color.b,
                    0);
            }
            // The hint is hidden only in normal play, with no LevelEditorManager, on a lattice
            // that has a tutorial.
            if (LevelEditorManager.Instance == null && buttons[i].GetComponent<Button>().function == "Hint" && NavigationManager.CurrentLattice.tutorial != null)
            {
                buttons[i].GetComponent<Button>().IsActive = false;
                buttons[i].renderer.material.color = new Color(
                    buttons[i].renderer.material.color.r,
                    buttons[i].renderer.material.color.g,
                    buttons[i].renderer.material.color.b,
                    0);
            }
        }
    }

    public void AnimateIn(float animationDelay) 
    {
        StartCoroutine(AnimateIn());
    }
    
    IEnumerator AnimateIn() 
    {
        // Each element starts at local y 4 with its home x and z, then slides down to home. For
        // example, a home of (1, -2, 0) starts at (1, 4, 0).
        float startLocalYPos = 4f;
        Vector3[] buttonStartPosition = new Vector3[buttonHomePosition.Length];
        Vector3 frameStartPosition = new Vector3(frameHomePosition.x, startLocalYPos, frameHomePosition.z);
        for (int i = 0; i < buttonHomePosition.Length; i++) 
        {
            buttonStartPosition[i] = new Vector3(buttonHomePosition[i].x, startLocalYPos, buttonHomePosition[i].z);
        }

        // startColors holds the button colours first and the frame children's after, in the order
        // the loop below walks them, so one running index covers both.
        List<Color> startColors = new List<Color>();
        
        foreach (Transform b in buttons) 
        {
            startColors.Add (b.renderer.material.color);
            b.renderer.material.color = new Color(b.renderer.material.color.r, b.renderer.material.color.g, b.renderer.material.color.b, 0);
        }
        
        foreach(Transform t in frame)
        {
            startColors.Add(t.renderer.material.color);
            t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, 0);
        }
        
        float timer = 0;
        float duration = 1.5f;
        // Over 1.5 seconds, positions follow Vector3x.Sinerp at timer/duration while alpha rises
        // linearly. At timer 0.75, for example, alpha is 0.5.
        while (timer < duration) 
        {
            //animate that guy!
            for (int i = 0; i < buttonHomePosition.Length; i++) 
            {
                buttons[i].localPosition = Vector3x.Sinerp(buttonStartPosition[i], buttonHomePosition[i], (timer / duration));
            }
            frame.localPosition = Vector3x.Sinerp(frameStartPosition, frameHomePosition, (timer / duration));
            int index = 0;
            foreach (Transform t in buttons) 
            {
                // Inactive buttons, such as a hidden return arrow or hint, keep the zero alpha set
                // above. The index still advances so the frame colours line up.
                if(t.GetComponent<Button>().IsActive)
                {
                    t.renderer.material.color = new Color(startColors[index].r, startColors[index].g, startColors[index].b, Mathf.Lerp (0, 1, (timer / duration)));
                }
                index++;
            }
            
            foreach (Transform t in frame) 
            {
                t.renderer.material.color = new Color(startColors[index].r, startColors[index].g, startColors[index].b, Mathf.Lerp (0, 1, (timer / duration)));
                index ++;
            }
            timer += Time.deltaTime;

            yield return null;
        }

        // This is reached only if the coroutine runs to the end; stopping it early or destroying
        // the object leaves allowRestart false.
        allowRestart = true;
    }
	
	public void SwapToReturnButton()
	{
	    // Passing false fades the return arrow in and the other buttons out; SwapFromReturnButton
	    // passes true for the reverse.
	    StartCoroutine(SwapToReturnCoroutine(false));
	}
	
	public void SwapFromReturnButton()
	{
	    StartCoroutine(SwapToReturnCoroutine(true));
	}
	
	IEnumerator SwapToReturnCoroutine(bool onOff)
	{
	    // When the current lattice has a tutorial, the hint button is held at zero alpha in both
	    // directions.
	    bool isFromTutorial = NavigationManager.CurrentLattice.tutorial != null;
		foreach(Transform b in buttons)
		{
			// Every button is disabled during the fade, and activity is restored from the final
			// alpha at the end.
			b.GetComponent<Button> ().IsActive = false;
		}
		
		// Ordinary buttons are eased from alphaRange.min to alphaRange.max and the return arrow
		// the other way, so the two sets always fade in opposite directions.
		Rangef alphaRange = onOff ? new Rangef(0,1) : new Rangef(1,0);
	    float duration = 0.3f;
	    // Each step waits 1/60 s and t grows by that fixed amount, not by measured time, so a 0.3
	    // s fade takes about 18 steps.
	    float frequency = 1f/60f;
	    
	    float t = 0;
	    while(t <= duration)
	    {
	        float sequence = t / duration;
	        
	        foreach(Transform tParent in buttons)
	        {
				Color c = tParent.renderer.material.color;
				string function = tParent.GetComponent<Button>().function;
				
	            if(function == "ReturnArrow")
	            {
					c.a = Mathfx.Hermite(alphaRange.max, alphaRange.min, sequence);
	            }
	            else if(function == "Hint" && isFromTutorial)
	            {
					c.a = 0f;
	            }
	            else
	            {
					c.a = Mathfx.Hermite(alphaRange.min, alphaRange.max, sequence);
	            }
				tParent.renderer.material.color = c;
	        }
	        
	        yield return new WaitForSeconds(frequency);
	        t += frequency;            
	    }
	    
	    // After the loop every button is set to its exact end alpha, since the last eased step can
	    // stop short of it.
	    foreach(Transform tParent in buttons)
	    {
			Color c = tParent.renderer.material.color;
			string function = tParent.GetComponent<Button>().function;
			
			if(tParent.GetComponent<Button>().function == "ReturnArrow")
			{
				c.a = alphaRange.min;
			}
			
			else if(function == "Hint" && isFromTutorial)
	        {
				c.a = 0f;
	        }
			else
			{
				c.a = alphaRange.max;
			}
			
			tParent.renderer.material.color = c;
			
	    }
	    
	    foreach(Transform b in buttons)
	    {
	        // A button ends up pressable only if it is visible, so the hidden side of the swap,
	        // and a hidden hint, cannot be pressed.
	        b.GetComponent<Button>().IsActive = b.renderer.material.color.a == 0 ? false : true;
	    }
	}
	
	
	//these functions are all subscribed to on the button, but die before the button has no visibility
	public void DisableButtons() 
	{
		// Unlike Dismiss, this hides at once through EffectsMesh.Hide; transforms without a Button
		// are skipped.
		foreach (Transform b in buttons) 
		{
	        Button buttonComponent = b.GetComponent<Button>();

            if (buttonComponent == null)
                continue;

            buttonComponent.IsActive = false;
            b.GetComponent<EffectsMesh>().Hide();
		}
	}
	
	//this function is meant to force all buttons to an erased state
    public void Dismiss() 
    {
        // Buttons are disabled immediately, so no press lands during the fade that follows.
        foreach (Transform b in buttons) 
        {
            Button buttonComponent = b.GetComponent<Button>();
            
            if(buttonComponent == null)
            {
                continue;
            }
            
            buttonComponent.IsActive = false;
        }
        
        StartCoroutine (HideButtonsCoroutine());
    }
    
    IEnumerator HideButtonsCoroutine() 
    {
        // A 0.25 s fade stepped in fixed 1/60 s waits, so about 15 steps.
        float duration = 0.25f;
        float frequency = 1f/60f;
        
        
        
        float t = 0;
        while(t < duration)
        {
            float sequence = t / duration;
            
            
            foreach(Transform tb in buttons)
            {
                Button b = tb.GetComponent<Button>();
                
                if(b == null)
                {
                    continue;
                }
                
                Color c = b.renderer.material.color;
                // Already transparent buttons stay at zero. Any visible one takes the shared
                // 1-to-0 Hermite value, whatever its alpha was before.
                if(c.a > 0) { c.a = Mathfx.Hermite(1f, 0f, sequence); }
                
                b.renderer.material.color = c;
            }
            
            yield return new WaitForSeconds(frequency);
            t += frequency;
        }
        
        // The final pass sets alpha to exactly zero on every Button, since the eased loop can stop
        // just above it.
        foreach(Transform tb in buttons)
                {
                    Button b = tb.GetComponent<Button>();
                    
                    if(b == null)
                    {
                        continue;
                    }
                    
                    
                    Color c = b.renderer.material.color;
                    c.a = 0;
                    b.renderer.material.color = c;
                }
    }
}

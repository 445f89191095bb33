/*
 * Drives the title screen's setup and intro. Initialize colors and shuffles the squares, sets up
 * the auto, interactive and transition lines, and hides the text, options and frame. AnimateIn
 * runs a staged coroutine: it waits, fades in the title while the options appear, pops in the
 * squares, slides in the frame, starts the lines, and finally fades in the begin text. A touch
 * release or the Click button sets skippingIntroAnim, which cuts each wait short and tightens the
 * staggers. Back waits for the camera and any active line to settle, then quits.
 */
using UnityEngine;
using System.Collections;

public class TitleScreen : ScreenInstance
{
	public ColorScheme titleColorScheme;
	
	public AudioCrumb titleSound;
	public AnimationCurve titleSoundFalloff;
	
	public ColorSquare[] colorSquares;
	public LineController[] autoLines;
	
	public int[] autoLinesColorIndex;
	
	public LineController interactiveLine;
	
	public LineController transitionLine1;
	public LineController transitionLine2;
	
	public ColorSquare transitionSquare1;
	public ColorSquare transitionSquare2;
	
	public EffectsMesh title;
	public EffectsMesh begin;
	
	public EffectsMesh[] frame;
	
	/// <summary>
	/// Cleared at the start of each AnimateInHelper run. Each wait loop checks it after every
	/// frame, so a skip ends the stage in progress and all later waits.
	/// </summary>
	bool skippingIntroAnim = false;
	
	public TitleOptionsController titleOptionsController;
	
	void OnEnable()
	{
		screenType = NavigationManager.ScreenType.Title;
		
		// Subscribed here and removed in OnDisable, so a disabled title screen keeps no handler on
		// the static event.
		TouchRecorder.OnTouchEnd += OnTouchEnd;
		
		// The crawler is pointed at the last viewed set only when that index is above zero.
		if( NavigationManager.LastSetViewed > 0 )
		{
    		NavCrawler.CrawlToSet(NavigationManager.LastSetViewed);
    	}
	}
	
	void OnDisable()
	{
		TouchRecorder.OnTouchEnd -= OnTouchEnd;
	}
	
	public override IEnumerator Back()
	{
		// Quitting is deferred until the camera stops moving and no line is globally active.
		while( Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null ) { yield return null; }
		
		ScreenInstance.backCoroutineRunning = false;
		
		Application.Quit();
	}
	
	public override void Initialize()
	{
		// The mismatch only warns. The loop below indexes colors by square index, so colors needs
		// at least as many entries as colorSquares.
		if( titleColorScheme.colors.Length != colorSquares.Length )
		   Debug.LogWarning("Careful!  Your title color scheme doesn't match the number of color squares.");
		  
		for( int i=0; i<colorSquares.Length; i++ )
		   colorSquares[i].Initialize(titleColorScheme.colors[i], false);
		
		// Swaps each slot with a random slot across the whole array; Random.Range with ints
		// excludes the upper bound. Colors were assigned before the shuffle, so only the order
		// changes, and that order sets the pop-in stagger later.
		for( int i=0; i<colorSquares.Length; i++ )
		{
			int randomIndex = Random.Range(0, colorSquares.Length);
			
			ColorSquare temp = colorSquares[randomIndex];
			colorSquares[randomIndex] = colorSquares[i];
			colorSquares[i] = temp;
		}
		
		// autoLinesColorIndex needs an entry per auto line. For example, an entry of 2 gives that
		// line colors[2] of the title scheme.
		for( int i=0; i<autoLines.Length; i++ )
		   autoLines[i].InitializeForAutoLine(titleColorScheme.colors[autoLinesColorIndex[i]]);
		
		interactiveLine.InitializeForAutoLine( titleColorScheme.colors[1] );
		
		// Transition lines and squares use colors 1 and 0 of the first set's scheme, and the
		// squares are revealed at once.
		transitionLine1.InitializeForAutoLine(SetManager.Instance.sets[0].colorScheme.colors[1]);
		transitionLine2.InitializeForAutoLine(SetManager.Instance.sets[0].colorScheme.colors[0]);
		
		transitionSquare1.Initialize(SetManager.Instance.sets[0].colorScheme.colors[1], false);
		transitionSquare1.RevealImmediately();
		
		transitionSquare2.Initialize(SetManager.Instance.sets[0].colorScheme.colors[0], false);
		transitionSquare2.RevealImmediately();
		
		title.Hide();
		begin.Hide();
		
		titleOptionsController.Hide();
		
		foreach( EffectsMesh piece in frame )
		    piece.Hide();
	}
	
	public override void UnFocus(float delay)
	{
		StartCoroutine(UnfocusHelper(delay));
	}
	
	IEnumerator UnfocusHelper(float delay)
	{
		float timer = 0f;
		// Time is added after each yield, so a zero delay hides everything without waiting a
		// frame.
		while( timer < delay )
		{
			yield return null;
			timer += Time.deltaTime;
		}
		
		title.Hide();
		begin.Hide();
		
		titleOptionsController.Hide();
		
		foreach( EffectsMesh piece in frame )
		    piece.Hide();
		
		foreach( LineController autoLine in autoLines )
		    autoLine.Hide();
		
		foreach( EffectsMesh piece in frame )
		    piece.Hide();
	}
	
	void OnTouchEnd(TouchRecorder.TouchRecord record)
	{
		skippingIntroAnim = true;
	}
	
	void Update()
	{
		if( Input.GetButtonDown("Click") ) 
		{
			skippingIntroAnim = true;
		}
	}
	
	public override void ReFocus(float animateInDelay)
	{
		AnimateIn(animateInDelay);
	}
	
	public override void AnimateIn(float animateInDelay)
	{
		StartCoroutine(AnimateInHelper(animateInDelay));
	}
	
	IEnumerator AnimateInHelper(float animateInDelay)
	{	
		// Reset so a skip from an earlier run does not cut this one short.
		skippingIntroAnim = false;

		float time = 0f;
		while( time < animateInDelay )
		{
			yield return null;
			time += Time.deltaTime;
			if( skippingIntroAnim )
				break;
		}
	
		float delay = 1f;
		time = 0f;
		while( time < delay )
		{
			yield return null;
			time += Time.deltaTime;
			if( skippingIntroAnim )
				break;
		}

		float duration = 1f;
		time = 0f;
		
		// The sound and options start even when the waits were skipped.
		StrataSoundManager.Instance.PlaySound(titleSound, titleSoundFalloff);
		
		Debug.Log("Animating in titleoptions");
		titleOptionsController.AnimateIn();
		
		while( time < duration )
		{
			title.alpha = Mathfx.Hermite(0f, 1f, time/duration);
			
			yield return null;
			time += Time.deltaTime;
			if( skippingIntroAnim )
				break;
		}
		// The fade can break early or end below 1, so alpha is snapped to full.
		title.alpha = 1f;
		
		for( int i=0; i<colorSquares.Length; i++ )
		{
		    // Only still-transparent squares pop in, so a ReFocus leaves squares already shown
		    // alone. The sixth square (i=5) waits 1.25 s normally, or 0.5 s when skipping.
		    if( colorSquares[i].solid.alpha == 0f )
		    {
		    	if( skippingIntroAnim )
		           colorSquares[i].AnimateIn(i*0.1f, ColorSquare.PopInState.SolidFaded);
		        else
		           colorSquares[i].AnimateIn(i*0.25f, ColorSquare.PopInState.SolidFaded);
		    }
		}
		
		duration = 0.75f;
		time = 0f;
		
		Vector3[] frameStarts = new Vector3[frame.Length];
		Vector3[] frameEnds = new Vector3[frame.Length];
		for( int i=0; i<frame.Length; i++ )
		{
			frameEnds[i] = frame[i].transform.position;
			// End positions come from the scene layout. Each piece starts 0.7 units up and right
			// of its end and slides back while fading in.
			frameStarts[i] = frameEnds[i] + new Vector3(0.7f, 0.7f, 0f);
			
			frame[i].alpha = 0f;
		}
		
		while( time < duration )
		{
		    for( int i=0; i<frame.Length; i++ )
		    {
		    	frame[i].transform.position = Vector3x.Sinerp( frameStarts[i], frameEnds[i], time/duration );
		    	frame[i].alpha = Mathf.Lerp(0f, 1f, time/duration);
		    }
			
		    yield return null;
		    time += Time.deltaTime;
		    if( skippingIntroAnim )
				break;
		}
		
		// Snaps the frame to its layout positions and full alpha in case the loop broke early.
		for( int i=0; i<frame.Length; i++ )
		{
			frame[i].transform.position = frameEnds[i];
			frame[i].alpha = 1f;
		}
		
		for( int i=0; i<autoLines.Length; i++ )
		{
		    // Skipping staggers lines by 0.1 s. Otherwise the third line (i=2) waits 0.45*2+0.75 =
		    // 1.65 s.
		    if( skippingIntroAnim )
		    	autoLines[i].AnimateIn(i * 0.1f);
		    else
		    	autoLines[i].AnimateIn(0.45f*i + 0.75f);
		}
		
		// A two-second hold before the interactive line and begin text, dropped when skipping.
		if( !skippingIntroAnim )
		{
    		yield return new WaitForSeconds(2f);
		}
		
		interactiveLine.AnimateButtonsIn(2f, 0f);
		
		begin.Fade(1f, 0.8f);
	}
}

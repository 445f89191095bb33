/*
 * Builds the set overview screen: four wave slots, each a line, color square and label colored
 * from the current set's scheme, plus an optional link line to the next set. Initialize fills in
 * colors and text from NavigationManager.CurrentSet and must run before the animation methods,
 * which all read the cached set. AnimateIn reveals everything once, either instantly while the nav
 * crawler runs or staggered by a coroutine, and raises OnSetInstanceReady. ReFocus replays the
 * reveal on return and raises OnSetInstanceRefocus. Cloud progress updates trigger a ReFocus
 * whenever a square's shown state no longer matches its wave's status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetInstance : ScreenInstance {
	
	/// <summary>
	/// Cached in Initialize. Every status and color lookup below reads it, so calling the other
	/// methods before Initialize meets a null set.
	/// </summary>
	Set latticeSet; // the set object as referenced in Browse
	
	public EffectsMesh setTitle;
	public EffectsMesh setNumber;
	public EffectsMesh perfectCrown;
	public LineController[] waveLines;
	public EffectsMesh[] waveText;
	public ColorSquare[] colorSquares;
	public LineController nextSetLine;
	public LineController nextSetLine2;
	public LineController nextSetLine3;
	public EffectsMesh nextSetText;
	public ColorSquare nextSetSquare;
	public ColorSquare nextSetSquare2;
	public ColorSquare nextSetSquare3;
	public NewSetDialog newSetDialog;
	
	/// <summary>
	/// Every enabled SetInstance, in enable order. OnEnable adds to it and OnDisable removes, so a
	/// disabled instance never stays listed.
	/// </summary>
	public static List<SetInstance> setStack = new List<SetInstance>();
	
	/// <summary>
	/// Raised at the end of AnimateIn's reveal, from either InstantAnimateIn or AnimateInHelper.
	/// </summary>
	public static event System.Action<SetInstance> OnSetInstanceReady;
	public static event System.Action<SetInstance> OnSetInstanceRefocus;
	
	// Use this for initialization
	public void OnEnable () {
		screenType = NavigationManager.ScreenType.Set;
		// Undone in OnDisable, so a disabled screen stops reacting to cloud progress.
		CloudManager.NewCloudDataProgressReceived += this.HandleCloudUpdate;
		setStack.Add(this);
	}
	
	public void OnDisable(){
		setStack.Remove(this);
		CloudManager.NewCloudDataProgressReceived -= this.HandleCloudUpdate;
	}

	public override IEnumerator Back(){
		// Waits until the camera has stopped and no line is being drawn, so the undo below doesn't
		// overlap a running transition.
		while(Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null){
			yield return null;
		}
		ScreenInstance previousScreen = NavigationManager.Instance.PreviousScreen();
		// Each previous-screen type keeps its transition line under a different field, so the undo
		// is chosen by type. Any other screen type gets no undo.
		if(previousScreen.screenType == NavigationManager.ScreenType.Set){
			previousScreen.GetComponent<SetInstance>().nextSetLine3.ForceUndo();
		}
		else if(previousScreen.screenType == NavigationManager.ScreenType.Title){
			previousScreen.GetComponent<TitleScreen>().transitionLine2.ForceUndo();
		}
		else if(previousScreen.screenType == NavigationManager.ScreenType.UpsellSet){
			previousScreen.GetComponent<UpsellSetInstance>().nextSetLine3.ForceUndo();
		}
		yield return new WaitForSeconds(0.25f);
		// Clears the inherited flag only after the 0.25 s pause, once the undo has started.
		backCoroutineRunning = false;
	}
	
	// initialize the instance with instance-specific info e.g., color and title
	public override void Initialize () {
		
		StrataSoundManager.allowSquareBloops = false;
		nextSetSquare2.RevealImmediately();
		nextSetSquare3.RevealImmediately();
		
		latticeSet = NavigationManager.CurrentSet;
		
		Localize.SetFont(setTitle.GetComponent<TextMesh>());
		setTitle.Text = Localize.Get(latticeSet.setName);
		
		Localize.SetFont(setNumber.GetComponent<TextMesh>());
		// The set index is zero based, so index 0 of 5 sets reads "Set 1 of 5". The parentheses
		// make the +1 numeric before string concatenation.
		setNumber.Text = Localize.Get("Set") + " " + (NavigationManager.currentSetIndex + 1) + " " + Localize.Get("of") + " " + SetManager.Instance.sets.Length;
		
		perfectCrown.alpha = 0;
		
		// The loops below index waveLines, colorSquares, waveText and the wave statuses by the
		// same i, so each array must hold exactly four. On a mismatch the next-set elements are
		// also left uninitialized.
		if(waveLines.Length != 4 || colorSquares.Length != 4 || waveText.Length != 4){
			Debug.LogError("Eeek, there are not 4 WavesLines and/or ColorSquares and/or WaveText in the set.  Aborting!");
			return;
		}
		
		for(int i = 0; i < waveLines.Length; i++){
			// Colors are taken from the end of the scheme backwards and wrap. With 5 colors, wave
			// 0 gets colors[4] and wave 1 gets colors[3]. With 3 colors, wave 3 gives 3 % 3 = 0
			// and gets colors[2].
			Color color = latticeSet.colorScheme.colors[(latticeSet.colorScheme.colors.Length - 1) - (i % latticeSet.colorScheme.colors.Length)];
			waveLines[i].InitializeForAutoLine(color);
			colorSquares[i].Initialize(color, false);
			Localize.SetFont(waveText[i].GetComponent<TextMesh>());
			
			// first lattice is a tutorial
			if(NavigationManager.currentSetIndex == 0 && i == 0){
				waveText[i].Text = Localize.Get("Begin");
			} else {
				// A wave of size 4 is labeled "4x4".
				waveText[i].Text = latticeSet.waves[i].size + "x" + latticeSet.waves[i].size;
			}
			
			waveText[i].Hide();
		}
		
		Localize.SetFont(nextSetText.GetComponent<TextMesh>());
		// The link line starts in this set's first color, while the second and third segments use
		// the next set's colors, so the link runs from one scheme into the other.
		if(NavigationManager.NextSet != null){
			nextSetLine.InitializeForAutoLine(latticeSet.colorScheme.colors[0]);
			nextSetLine2.InitializeForAutoLine(NavigationManager.NextSet.colorScheme.colors[1]);
			nextSetLine3.InitializeForAutoLine(NavigationManager.NextSet.colorScheme.colors[0]);
			nextSetText.Hide();
			
			nextSetText.Text = Localize.Get("Next Set");
			
			nextSetSquare.Initialize(latticeSet.colorScheme.colors[0], false);
			nextSetSquare2.Initialize(NavigationManager.NextSet.colorScheme.colors[1], false);
			nextSetSquare3.Initialize(NavigationManager.NextSet.colorScheme.colors[0], false);
		}
		else{
			nextSetText.Hide();
			nextSetLine.Hide();
			nextSetSquare.Hide();
			nextSetSquare2.Hide();
			nextSetSquare3.Hide();
		}
	}
	
	public override void UnFocus(float delay){
	}
	
	/// <summary>
	/// Counts frame time until delay seconds pass, then hides every square and label. Wave lines
	/// are left as they are.
	/// </summary>
	private IEnumerator UnFocusHelper(float delay){
		float timer = 0;
		while(timer < delay){
			yield return null;
			timer += Time.deltaTime;
		}
		
		for(int i = 0; i < colorSquares.Length; i++){
			colorSquares[i].Hide();
		}
		
		for(int i = 0; i < waveText.Length; i++){
			waveText[i].Hide();
		}
		
		nextSetText.Hide();
	}
	
	// when you come back to this turnstile (not called on opening view)
	public override void ReFocus(float animateInDelay){
		StartCoroutine(ReFocusHelper(animateInDelay));
	}
	
	// re-focus the wave panels
	private IEnumerator ReFocusHelper(float animateInDelay){
		
		// Indexed by wave slot, so it must have at least as many entries as waveLines.
		WaveStatus[] waveStatus = latticeSet.GetWavesStatus();
		
		for(int i = 0; i < waveLines.Length; i++){
			// Squares are hidden first so each one pops in again in its current state, before the
			// animateInDelay wait.
			colorSquares[i].Hide();
			
			if(waveStatus[i] == WaveStatus.Perfected){
				// The perfect tag is set before AnimateIn so it shows with the square.
				colorSquares[i].perfectTagVisible = true;
			}
			
			switch(waveStatus[i]){
				// locked, unlock
				case WaveStatus.Locked:
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.Outline);
					break;
				// completed, perfected
				case WaveStatus.Completed:
				case WaveStatus.Perfected:
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.Solid);
					break;
				case WaveStatus.Unlocked:
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.SolidFaded);
					break;
			}
		}
		
		float timer = 0;
		while(timer < animateInDelay){
			yield return null;
			timer += Time.deltaTime;
		}
		
		// After the wait, buttons are staggered 0.2 s per slot: wave 0 at 0 s, wave 3 at 0.6 s,
		// and the next-set line at 4 × 0.2 = 0.8 s. Locked waves get no buttons.
		float nextDelay = 0.2f;
		float buttonStartDelay = 0f;
		for(int i = 0; i < waveLines.Length; i++){
			switch(waveStatus[i]){
				case WaveStatus.Completed:
				case WaveStatus.Perfected:
					waveLines[i].AnimateButtonsIn(2, buttonStartDelay + (nextDelay * i));
					break;
				case WaveStatus.Unlocked:
					waveLines[i].AnimateButtonsIn(2, buttonStartDelay + (nextDelay * i));
					break;
			}
		}
		if(NavigationManager.NextSet != null){
			nextSetLine.AnimateButtonsIn(2, buttonStartDelay + (nextDelay * waveLines.Length));
		}
		if(latticeSet.AllPerfect) {
			// The crown and the sting share the 2.5 s delay, so they start together.
			perfectCrown.Fade(1, 1, 2.5f);
			StrataSoundManager.Instance.PlayPerfectSting(2.5f);
		}
		
		// show the prompt offering more sets (only once)
		if(PlatformSettings.AreLevelPacksPurchasable && !PlatformSettings.IsTrialVersion && (NavigationManager.currentSetIndex == 2) && NavigationManager.CurrentSet.AllCompleted && PlayerPrefs.GetInt("moreSetPrompt", 0) == 0){
			NewSetDialog dialog = Instantiate(newSetDialog) as NewSetDialog;
			// Placed 2 units along negative z from this screen.
			dialog.transform.position = transform.position + (Vector3.back * 2f);
			// Every component in the dialog hierarchy that has a Hide method receives it, and
			// objects without one are skipped.
			dialog.BroadcastMessage("Hide", SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.SetInt("moreSetPrompt", 1);
		}
		
		// These two were shown immediately in Initialize and fade out over 2 s here.
		nextSetSquare2.FadeOut(2);
		nextSetSquare3.FadeOut(2);
		
		if(OnSetInstanceRefocus != null){
			OnSetInstanceRefocus(this);
		}
	}
	
	public override void AnimateIn(float animateInDelay) {
		// While the nav crawler runs, everything appears at once with no coroutine or delays.
		if(NavCrawler.IsCrawling){
			InstantAnimateIn();
		} else {
			StartCoroutine(AnimateInHelper(animateInDelay));
		}
	}
	
	// animate the SetInstance's ColorSquare / text / LineButtons in at start up
	void InstantAnimateIn(){ // no delay
	
		WaveStatus[] waveStatus = latticeSet.GetWavesStatus();
		
		for(int i = 0; i < waveLines.Length; i++){
			
			if(waveStatus[i] == WaveStatus.Perfected){
				colorSquares[i].perfectTagVisible = true;
			}
			
			switch(waveStatus[i]){
				// locked, unlock
				case WaveStatus.Locked:
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.Outline);
					break;
				// completed, perfected
				case WaveStatus.Completed:
				case WaveStatus.Perfected:
					waveLines[i].AnimateButtonsIn(2, 0);
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.Solid);
					break;
				// unlocked
				case WaveStatus.Unlocked:
					waveLines[i].AnimateButtonsIn(2, 0);
					colorSquares[i].AnimateIn(0, ColorSquare.PopInState.SolidFaded);
					break;
			}
			
			// A 0.01 s fade makes the labels appear practically at once.
			waveText[i].Fade(1, 0.01f, 0);
		}
		if(NavigationManager.NextSet != null){
			nextSetLine.AnimateButtonsIn(2, 0);
			nextSetText.Fade(1, 0.01f, 0);
			// Pops the next-set square only when it isn't already showing, so a visible square
			// isn't animated again.
			if(nextSetSquare.solid.alpha == 0){
				nextSetSquare.AnimateIn(0, ColorSquare.PopInState.SolidFaded);
			}
		}
		
		// Raised in the same call, without waiting for the animations started above.
		if(OnSetInstanceReady != null){
			OnSetInstanceReady(this);
		}
	}
	
	private IEnumerator AnimateInHelper(float animateInDelay){
		// animate lines and text
		float timer = 0;
		while(timer < animateInDelay){
			yield return null;
			timer += Time.deltaTime;
		}
		
		float nextDelay = 0.2f;
		// After the wait, squares pop at 0.3 + 0.1 i s (wave 2 at 0.5 s), and buttons and labels
		// start at 0.7 + 0.2 i s (wave 3 at 1.3 s).
		float squareStartDelay = 0.3f;
		float buttonStartDelay = 0.7f;
		
		WaveStatus[] waveStatus = latticeSet.GetWavesStatus();
		
		for(int i = 0; i < waveLines.Length; i++){
			if(waveStatus[i] == WaveStatus.Perfected){
				colorSquares[i].perfectTagVisible = true;
			}
			
			switch(waveStatus[i]){
				// locked, unlock
				case WaveStatus.Locked:
					colorSquares[i].AnimateIn(squareStartDelay + (0.1f * i), ColorSquare.PopInState.Outline);
					break;
				// completed, perfected
				case WaveStatus.Completed:
				case WaveStatus.Perfected:
					waveLines[i].AnimateButtonsIn(2, buttonStartDelay + (nextDelay * i));
					colorSquares[i].AnimateIn(squareStartDelay + (0.1f * i), ColorSquare.PopInState.Solid);
					break;
				// unlocked
				case WaveStatus.Unlocked:
					waveLines[i].AnimateButtonsIn(2, buttonStartDelay + (nextDelay * i));
					colorSquares[i].AnimateIn(squareStartDelay + (0.1f * i), ColorSquare.PopInState.SolidFaded);
					break;
			}
			
			waveText[i].Fade(1, 0.8f, buttonStartDelay + (nextDelay * i));
		}
		if(NavigationManager.NextSet != null){
			// Follows the last wave slot at 0.7 + 0.2 × 4 = 1.5 s. Its square pops at 0.3 + 0.8 =
			// 1.1 s.
			float delay = buttonStartDelay + (nextDelay * waveLines.Length);
			// Checked again after the wait. When the crawler is running, the link appears with no
			// delay.
			if(NavCrawler.IsCrawling) {
				delay = 0;
			}
			nextSetLine.AnimateButtonsIn(2, delay);
			nextSetText.Fade(1, 0.8f, delay);
			if(nextSetSquare.solid.alpha == 0){
				nextSetSquare.AnimateIn(squareStartDelay + (nextDelay * waveLines.Length), ColorSquare.PopInState.SolidFaded);
			}
		}
		if(latticeSet.AllPerfect) {
			perfectCrown.Fade(1, 1, 1.5f);
			StrataSoundManager.Instance.PlayPerfectSting(1.5f);
		}
		
		// The ready event comes 0.1 s after the animations are started.
		yield return new WaitForSeconds(0.1f);
		if(OnSetInstanceReady != null){
			OnSetInstanceReady(this);
		}
	}
	
	/// <summary>
	/// Compares each square's shown state with what the fresh status calls for: Locked needs
	/// Outline, Completed or Perfected need Solid, and Unlocked needs SolidFaded. The first
	/// mismatch triggers one ReFocus(0) and stops the check. If all match, nothing changes. A
	/// change from Completed to Perfected alone finds no mismatch, since both map to Solid.
	/// </summary>
	private void HandleCloudUpdate(){
		WaveStatus[] waveStatus = latticeSet.GetWavesStatus();
		for(int i = 0; i < colorSquares.Length; i++){
			switch(waveStatus[i]){
				case WaveStatus.Locked:
					if(colorSquares[i].popInState != ColorSquare.PopInState.Outline) {
						ReFocus(0);
						return;
					}
					break;
				case WaveStatus.Completed:
				case WaveStatus.Perfected:
					if(colorSquares[i].popInState != ColorSquare.PopInState.Solid) {
						ReFocus(0);
						return;
					}
					break;
				case WaveStatus.Unlocked:
					if(colorSquares[i].popInState != ColorSquare.PopInState.SolidFaded) {
						ReFocus(0);
						return;
					}
					break;
			}
		}
	}
	
	// lower the nav line in all wave index buttons (i.e., when it's time to pick a level)
	public void HideNavStripe(int i){
		// i must be a valid wave slot, 0 to 3.
		waveLines[i].ShortenNavLine(18);
	}
	
	// bring back the nav stripe when the player chooses to exit that page
	public void ShowNavStripe(int i){
		waveLines[i].BringBackNavLine();
	}

	public LineController GetActiveWaveLine() {
		
		// Returns the first line in slot order whose drawn distance is above zero, or null when
		// none is drawn.
		foreach(LineController line in waveLines) {
			if(line.CurrentLineDistance > 0) {
				return line;
			}
		}
		return null;
	}
}

/*
 * Shows an upgrade offer screen with a link line from the current set into the next set's colors,
 * plus localized title, body and button text. Initialize builds and reveals the link at once.
 * OnPressedUpsell hands the purchase to PlatformSettings. Back undoes the link line on the
 * previous set screen.
 */
using UnityEngine;
using System.Collections;

public class UpsellSetInstance : ScreenInstance {
	
	public LineController nextSetLine;
	public LineController nextSetLine2;
	public LineController nextSetLine3;
	public EffectsMesh nextSetText;
	public ColorSquare nextSetSquare;
	public ColorSquare nextSetSquare2;
	public ColorSquare nextSetSquare3;
	public TextMesh title;
	public TextMesh body;
	public TextMesh buttonText;
	
	/// <summary>
	/// Works like the set screen's Back, but assumes the previous screen always carries a
	/// SetInstance component.
	/// </summary>
	public override IEnumerator Back(){
		while(Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null){
			yield return null;
		}
		ScreenInstance previousScreen = NavigationManager.Instance.PreviousScreen();
		previousScreen.GetComponent<SetInstance>().nextSetLine3.ForceUndo();
		yield return new WaitForSeconds(0.25f);
		backCoroutineRunning = false;
	}
	
	// initialize the instance with instance-specific info e.g., color and title
	public override void Initialize () {
		
		base.Initialize();
		// The screen type is set here rather than on enable, so it is only correct once Initialize
		// has run.
		screenType = NavigationManager.ScreenType.UpsellSet;
		nextSetLine.InitializeForAutoLine(NavigationManager.CurrentSet.colorScheme.colors[0]);
		// NextSet is dereferenced without a null check, so Initialize needs a next set to exist.
		nextSetLine2.InitializeForAutoLine(NavigationManager.NextSet.colorScheme.colors[1]);
		nextSetLine3.InitializeForAutoLine(NavigationManager.NextSet.colorScheme.colors[0]);
		
		nextSetText.Text = Localize.Get("Next Set");
		
		nextSetSquare.Initialize(NavigationManager.CurrentSet.colorScheme.colors[0], false);
		nextSetSquare2.Initialize(NavigationManager.NextSet.colorScheme.colors[1], false);
		nextSetSquare3.Initialize(NavigationManager.NextSet.colorScheme.colors[0], false);
		
		nextSetText.Hide();
		// The link is revealed at zero delay rather than staggered.
		nextSetLine.AnimateButtonsIn(2, 0);
		nextSetText.Fade(1, 0.01f, 0);
		if(nextSetSquare.solid.alpha == 0){
			nextSetSquare.AnimateIn(0, ColorSquare.PopInState.SolidFaded);
		}

		Localize.SetFont(title);
		title.text = Localize.Get("Get More!");
		Localize.SetFont(body);
		// Four localized lines joined by newlines, with each bullet line translated separately.
		body.text = Localize.Get("Upgrade and get more.\nFor one price you get:") + "\n"
			+ Localize.Get("• No ads.") + "\n"
			+ Localize.Get("• Every set, every puzzle.") + "\n"
			+ Localize.Get("• All sets in future updates.");
		Localize.SetFont(buttonText);
		buttonText.text = Localize.Get("Get It Now!");
	}
	
	public void OnPressedUpsell(){
		PlatformSettings.Upsell();
	}
	
	// when you come back to this turnstile (not called on opening view)
	public override void ReFocus(float delay){
		if(NavigationManager.NextSet != null){
			nextSetLine.AnimateButtonsIn(2, 0);
		}
	}
}

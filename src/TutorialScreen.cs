using UnityEngine;

public class TutorialScreen : ScreenInstance {
	
	private TutorialInstance tutorialInstance;
	
	// Use this for initialization
	void Awake () {
		screenType = NavigationManager.ScreenType.Tutorial;
	}
	
	// initialize the instance with instance-specific info e.g., color and title
	public override void Initialize () {
		Lattice lat = NavigationManager.CurrentLattice;
		// Without a lattice or a tutorial prefab, no tutorialInstance is created. AnimateIn and
		// AnimateOut need one.
		if(lat == null || lat.tutorial == null){
			return;
		}
		
		// instantiate the tutorial
		tutorialInstance = Instantiate(lat.tutorial) as TutorialInstance;
		// Sits at this screen's origin with no rotation, hidden until AnimateIn fades it.
		tutorialInstance.transform.parent = this.transform;
		tutorialInstance.transform.localPosition = Vector3.zero;
		tutorialInstance.transform.localRotation = Quaternion.identity;
		tutorialInstance.Hide();
	}
	
	public override void UnFocus(float delay){
		
	}
	
	// when you come back to this turnstile (not called on opening view)
	public override void ReFocus(float delay){
		
	}
	
	public override void AnimateIn(float delay){
		// The second argument is a fade duration, not a start delay: delay 0.5 gives a 1.5s fade.
		tutorialInstance.Fade(1, delay + 1);
	}
	
	public override void AnimateOut(float delay){
		tutorialInstance.Fade(0, delay + 1);
	}
	
	// move back a screen to the set screen
	public void NavOut(){
		// Needs a scene object with exactly this name. GameObject.Find returns null otherwise.
		GameObject transformTo = GameObject.Find("Dummy Camera Transform");
		Transition transition = new Transition();
		transition.animateInDelay = 0f;
		transition.velocity = 15;
		transition.transformTo = transformTo.transform;
		NavigationManager.Instance.Back(transition);
	}
}

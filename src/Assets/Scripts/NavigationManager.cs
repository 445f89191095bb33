/*
 * Keeps a stack of screen instances from the title screen down to a lattice, plus static indices
 * naming the current set, wave and lattice inside SetManager's data. OpenScreen instantiates a
 * prefab and places it at the top screen or a transition target. It then unfocuses the screen
 * beneath and animates the new one in; Back reverses that and destroys the top after a delay. Set
 * indices move only through GotoNextSet and GotoPreviousSet, which persist the result as
 * LastSetViewed. Start records the first launch and grants starting hints before pushing the title
 * screen as the stack's bottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NavigationManager : ScreenInstance {

	private static NavigationManager s_Instance;
	public static NavigationManager Instance {
		get {
            if (s_Instance == null)
            {
				s_Instance = FindObjectOfType(typeof(NavigationManager)) as NavigationManager;
				if (s_Instance == null) {
					Debug.Log("Error: There needs to be exactly one NavigationManager in the scene.");
				}
			}
			return s_Instance;
		}
	}
	[System.Serializable]
	public enum ScreenType {
		Title, Set, Wave, Lattice, Hint, Tutorial, UpsellSet
	}
	/// <summary>
	/// -1 means no set is selected, the title-screen state; CurrentSet returns null for it.
	/// </summary>
	public static int currentSetIndex = -1;
	public static int LastSetViewed {
		get { return PlayerPrefs.GetInt("Last Set Viewed", 0); }
		set { 
			// Saved at once so the value is written to storage rather than left pending.
			PlayerPrefs.SetInt("Last Set Viewed", value);
			PlayerPrefs.Save();
		}
	}
	public static int currentWaveIndex = 0;
	public static int currentLatticeIndex = 0;
	public static Lattice CurrentLattice {
		get {
			return SetManager.Instance.sets[currentSetIndex].waves[currentWaveIndex].lattices[currentLatticeIndex];
		}
	}
	public static Lattice NextLattice {
		get {
			// Returns null at the end of the current wave rather than moving on to the next wave.
			if(currentLatticeIndex+1 >= SetManager.Instance.sets[currentSetIndex].waves[currentWaveIndex].lattices.Length) {
				return null;
			}
			return SetManager.Instance.sets[currentSetIndex].waves[currentWaveIndex].lattices[currentLatticeIndex+1];
		}
	}
	public static Wave CurrentWave {
		get {
			if(currentWaveIndex == -1) {
				return null;
			}
			return SetManager.Instance.sets[currentSetIndex].waves[currentWaveIndex];
		}
	}
	public static Set CurrentSet {
		get {
			if(currentSetIndex == -1) {
				return null;
			}
			return SetManager.Instance.sets[currentSetIndex];
		}
	}
	public static Set NextSet {
		get {
			if(currentSetIndex+1 >= SetManager.Instance.sets.Length) {
				return null;
			}
			return SetManager.Instance.sets[currentSetIndex+1];
		}
	}
	public static Set PreviousSet {
		get {
			if(currentSetIndex-1 < 0) {
				return null;
			}
			return SetManager.Instance.sets[currentSetIndex-1];
		}
	}
	public static void GotoNextSet() {
		// At the last set the index stays put, but LastSetViewed is still rewritten.
		if(currentSetIndex+1 >= SetManager.Instance.sets.Length) {
			//DIDN'T WORK
		} else {
			currentSetIndex++;
		}
		LastSetViewed = currentSetIndex;
	}
	public static void GotoPreviousSet() {
		// The index may fall to -1 but no lower, so stepping back from set 0 returns to the no-set
		// state.
		if(currentSetIndex-1 < -1) {
			//DIDN'T WORK
		} else {
			currentSetIndex--;
		}
		LastSetViewed = currentSetIndex;
	}
	
	public ScreenInstance titleScreenPrefab;
	public ScreenInstance setScreenPrefab;
	public ScreenInstance waveScreenPrefab;
	public ScreenInstance latticeScreenPrefab;
	public ScreenInstance hintScreenPrefab;
	public ScreenInstance tutorialScreenPrefab;
	public ScreenInstance upsellSetScreenPrefab;

	List<ScreenInstance> screens = new List<ScreenInstance>();
	/// <summary>
	/// SetBackTransition copies fields into this instance, so later changes to the caller's
	/// Transition don't alter the default that Back uses.
	/// </summary>
	Transition backTransition = new Transition();

	[HideInInspector]
	public GameObject fadedLinesForWaveAndLattice;
	
	public void SetBackTransition(Transition transition) {
		backTransition.animateInDelay = transition.animateInDelay;
		backTransition.transformTo = transition.transformTo;
		backTransition.velocity = transition.velocity;
	}

	public static System.DateTime firstLaunchDate;
	void Start() {
		firstLaunchDate = System.DateTime.UtcNow;
		// The date is stored and parsed with the invariant culture so the round trip doesn't
		// depend on device locale; the analytics event fires only when no date was stored yet.
		if(PlayerPrefs.HasKey("First Launch Date")) {
			firstLaunchDate = System.DateTime.Parse(PlayerPrefs.GetString("First Launch Date"), System.Globalization.CultureInfo.InvariantCulture);
		} else {
			PlayerPrefs.SetString("First Launch Date", firstLaunchDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
			Hashtable analyticsTable = new Hashtable();
			analyticsTable.Add("UTC Time", firstLaunchDate.ToString());
			Analytics.LogEvent ("First Launch", analyticsTable);
		}
		// The flag key makes the 5-hint grant happen once, as long as player prefs persist.
		if(PlayerPrefs.HasKey("Initial Hint Payout") == false) {
			HintsUI.HintsRemaining = 5;
			PlayerPrefs.SetInt("Initial Hint Payout", 1);
			PlayerPrefs.Save();
		}

		ScreenInstance screenInstance = Instantiate(titleScreenPrefab) as ScreenInstance;
		screenInstance.Initialize();
		screenInstance.AnimateIn(0f);
		screens.Add(screenInstance); //SET TITLE AS FIRST
	}
	
	public void OpenScreen(ScreenType screenType, Transition transition = null) {
		Resources.UnloadUnusedAssets();
		float delay = 0f;
		// Without a transition the new screen appears at the current top screen's position with no
		// delay.
		Transform goTo = screens[screens.Count - 1].transform;
		if(transition != null) {
			delay = transition.animateInDelay;
			goTo = transition.transformTo;
		}
		ScreenInstance screenInstance;
		switch(screenType) {
		// Opening the title screen steps the set index back and opening a set screen steps it
		// forward, so these screens also move the static selection.
		case ScreenType.Title:
		default:
			NavigationManager.GotoPreviousSet();
			screenInstance = Instantiate(titleScreenPrefab) as ScreenInstance;
			break;
		case ScreenType.Set:
			NavigationManager.GotoNextSet();
			screenInstance = Instantiate(setScreenPrefab) as ScreenInstance;
			break;
		case ScreenType.Wave:
			screenInstance = Instantiate(waveScreenPrefab) as ScreenInstance;
			break;
			case ScreenType.Lattice:
			screenInstance = Instantiate(latticeScreenPrefab) as ScreenInstance;
			{
				// A lattice opened over a lattice or tutorial screen replaces it: the old one
				// animates out and is popped, so repeated lattice opens don't pile up.
				ScreenType previous = screens[screens.Count - 1].screenType;
				if(previous == ScreenType.Lattice) {
					if(CurrentLattice.tutorial != null && CurrentLattice.tutorial.tutorialActions.Length > 0) {
						// Marking the new screen as Tutorial when the lattice has tutorial actions
						// makes the next Lattice open take the Tutorial branch, and
						// OpenNextLatticeScreen then keeps the same lattice index.
						screenInstance.screenType = ScreenType.Tutorial; //Clever little screen toggler for tutorial->play left-navigation button        
					}
					screens[screens.Count - 1].AnimateOut(delay);
					screens.RemoveAt(screens.Count - 1);
				} else if(previous == ScreenType.Tutorial) {
					screens[screens.Count - 1].AnimateOut(delay);
					screens.RemoveAt(screens.Count - 1);
				} else if(previous == ScreenType.Wave) {
					if(CurrentLattice.tutorial != null && CurrentLattice.tutorial.tutorialActions.Length > 0) {
						screenInstance.screenType = ScreenType.Tutorial; //Clever little screen toggler for tutorial->play left-navigation button        
					}
					// Here the top is the wave screen, so Count - 2 is the set screen whose stripe
					// for this wave gets hidden; that screen must carry a SetInstance.
					screens[screens.Count - 2].GetComponent<SetInstance>().HideNavStripe(NavigationManager.currentWaveIndex);
				}
			}
			break;
			case ScreenType.Hint:
			screenInstance = Instantiate(hintScreenPrefab) as HintsUI;
			break;
			case ScreenType.Tutorial:
			screenInstance = Instantiate(tutorialScreenPrefab) as TutorialScreen;
			break;
			case ScreenType.UpsellSet:
			screenInstance = Instantiate(upsellSetScreenPrefab) as ScreenInstance;
			break;
		}
		// Only x and y come from the target; z is forced to 0.
		screenInstance.transform.position = new Vector3(goTo.position.x, goTo.position.y, 0);
		screens.Add(screenInstance);
		
		screenInstance.Initialize();
		if(transition != null && Camera.main != null) {
			Camera.main.SendMessage("Transition", transition);
		}
		// After the push, Count - 2 is the screen now beneath the new one, so at least one screen
		// must already be on the stack.
		screens[screens.Count - 2].UnFocus(delay);
		screenInstance.AnimateIn(delay);
	}
	
	public void Back(Transition transition = null) {
		if(transition == null) {
			// The stored default is never null, so from here on delay always comes from a
			// transition.
			transition = backTransition;
		}
		float delay = 0f;
		if(transition != null) {
			delay = transition.animateInDelay;
		}
		switch(screens[screens.Count - 1].screenType) {
		case ScreenType.Set:
			NavigationManager.GotoPreviousSet();
			break;
		case ScreenType.Wave:
			if(fadedLinesForWaveAndLattice != null) {
				fadedLinesForWaveAndLattice.BroadcastMessage("FadeOut", 0.4f);
				Destroy(fadedLinesForWaveAndLattice, 0.4f);
			}
			break;
		case ScreenType.Lattice:
			// Closing a lattice expects lattice over wave over set: the wave screen refocuses at
			// once and the set screen's stripe reappears.
			screens[screens.Count - 2].ReFocus(0);
			screens[screens.Count - 3].GetComponent<SetInstance>().ShowNavStripe(NavigationManager.currentWaveIndex);
			screens[screens.Count - 1].AnimateOut(delay);
			break;
		}
		if(screens.Count > 1) {
			screens[screens.Count - 2].ReFocus(delay);
		}
		if(transition != null && Camera.main != null) {
			Camera.main.SendMessage("Transition", transition);
		}
		// With a 0.3 second delay the popped screen is destroyed 0.6 seconds later, after its exit
		// animation has had time to run.
		Destroy(screens[screens.Count - 1].gameObject, delay * 2f);
		screens.RemoveAt(screens.Count - 1);
	}
	
	public void RestartLattice() {
		// The static flag is set before OpenScreen so the new lattice instance can read it;
		// OpenScreen then replaces the lattice on top.
		LatticeInstance.isRestart = true;
		OpenScreen(ScreenType.Lattice);
	}
	
	public void OpenNextLatticeScreen() {
		// Advances only when the wave has another lattice or a tutorial is showing; from a
		// tutorial the index is not bumped, so the same lattice opens for play. With 3 lattices at
		// index 2, nothing happens unless a tutorial is on top.
		if(NavigationManager.currentLatticeIndex + 1 < SetManager.Instance.sets[currentSetIndex].waves[NavigationManager.currentWaveIndex].lattices.Length || CurrentScreen().screenType == ScreenType.Tutorial) {
			if(screens[screens.Count-1].screenType == ScreenType.Lattice)
				NavigationManager.currentLatticeIndex++;
			OpenScreen(ScreenType.Lattice);		
		}
	}
	
	public void SetFadedLinesForWaveAndLattice(GameObject g) {
		fadedLinesForWaveAndLattice = g;
	}
	
	public ScreenInstance PreviousScreen() {
		return screens[screens.Count - 2];	
	}

	public ScreenInstance MyPreviousScreen(ScreenInstance screen) {
		// Linear search; returns null for the bottom screen or a screen not on the stack.
		for(int i = 0; i < screens.Count; i++) {
			if(screens[i] == screen && i > 0) {
				return screens[i-1];
			}
		}
		return null; //Opening screen can never have a previous
	}

	public ScreenInstance CurrentScreen() {
		if((screens.Count - 1) >= 0) {
			return screens[screens.Count - 1];	
		}
		return null;
	}

	void Update() {
		// Escape goes to whichever screen is on top.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			CurrentScreen().BackButtonPushed();
		}
	}
}

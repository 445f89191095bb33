/*
 * A hint screen over a lattice that offers stripes the player draws through to spend a hint on
 * revealing colors or numbers, or to get more hints. Initialize must run before AnimateIn: it sets
 * the texts, removes the last stripe, title and square when hints are not purchasable, colors the
 * stripes and squares, and subscribes to the trigger colliders. A hint trigger spends one hint,
 * asks the previous LatticeInstance to reveal, and navigates back after 1.5 s; with no hints left
 * it opens the store and pulls the stripe back. Update watches the stored count and slides the
 * remaining-count text when the count changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HintsUI : ScreenInstance {	
	
	public ColorScheme colorScheme;
	public EffectsMesh title;
	public EffectsMesh remaining;
	public EffectsMesh frame;
	public EffectsMesh[] stripeTitles;
    public LineController[] stripes;
	public ColorSquare[] colorSquares;
	public TriggerCollider colorsCollider;
	public TriggerCollider numbersCollider;
	public TriggerCollider getMoreCollider;
	public FullVersionDialog fullVersionDialogHints;
	/// <summary>
	/// The count last shown. Update compares it with HintsRemaining every frame, so it catches
	/// changes made by any code.
	/// </summary>
	private int lastHintsRemaining;
	
	public static int HintsRemaining
	{
		get { 
			// When hints are not purchasable the getter always returns 100, so values written by
			// the setter never show up and Update sees no change.
			if (PlatformSettings.AreHintsPurchasable)
				return PlayerPrefs.GetInt("Hints Remaining", 0);
			else
				return 100;
		}
		set {
			// Saved at once so a spent hint persists.
			PlayerPrefs.SetInt("Hints Remaining", value);
			PlayerPrefs.Save();
		}
	}
	
	void Start () {
		
		Localize.SetFont(title.GetComponent<TextMesh>());
		title.Text = Localize.Get(title.Text);
		foreach (var stripeTitle in stripeTitles)
		{
			Localize.SetFont(stripeTitle.GetComponent<TextMesh>());
			stripeTitle.Text = Localize.Get(stripeTitle.Text);
		}
	}
	
	void Awake()
	{
		screenType = NavigationManager.ScreenType.Hint;
		// Caching the count here, before any Update, keeps the first frame from animating the
		// text.
		lastHintsRemaining = HintsRemaining;
	}
	
	
	void Update()
	{
		if (lastHintsRemaining != HintsRemaining)
		{
			lastHintsRemaining = HintsRemaining;
			StartCoroutine(AdjustRemainingTextCoroutine(HintsRemaining));
		}
	}
	
	void OnColorsCollider()
	{
		if (HintsRemaining < 1)
		{
			GoogleProductStore.ShowHintsStoreDialog();
			LineController lc = System.Array.Find(stripes, obj => obj.name == "Color Hint Stripe");
			StartCoroutine(PullBackStripCoroutine(lc));
		}
		else
		{
			HintsRemaining--;
			// Precondition: the previous screen must be a LatticeInstance; otherwise the cast
			// gives null.
			LatticeInstance lat = NavigationManager.Instance.PreviousScreen() as LatticeInstance;
			lat.RevealHintColors(NavigationManager.CurrentLattice.size, 2.0f);
			// NavOutCoroutine disables the stripes at once and goes back 1.5 s later.
			StartCoroutine(NavOutCoroutine(1.50f));
		}
		
	}
	
	void OnNumbersCollider()
	{
		if (HintsRemaining < 1)
		{
			GoogleProductStore.ShowHintsStoreDialog();
			LineController lc = System.Array.Find(stripes, obj => obj.name == "Number Hint Stripe");
			StartCoroutine(PullBackStripCoroutine(lc));
		}
		else
		{
			HintsRemaining--;
			LatticeInstance lat = NavigationManager.Instance.PreviousScreen() as LatticeInstance;
			lat.RevealHintNumbers(NavigationManager.CurrentLattice.size, 2.0f);
			StartCoroutine(NavOutCoroutine(1.50f));
		}
	}
	
	void OnGetMoreCollider()
	{
		if (PlatformSettings.IsTrialVersion)
		{
			var fvd = Instantiate(fullVersionDialogHints) as FullVersionDialog;
			// Subtracting Vector3.back (0,0,-1) places the dialog 2 units along +z from the
			// camera.
			fvd.transform.position = Camera.mainCamera.transform.position - Vector3.back * 2.0f;
		}
		else
		{
			GoogleProductStore.ShowHintsStoreDialog();
		}
		
		LineController lc = System.Array.Find(stripes, obj => obj.name == "Get More Stripe");
		StartCoroutine(PullBackStripCoroutine(lc));
	}
	
	Transition BuildTransitionBackToLattice (float delay = 0) {
		
		// The back transition moves to the scene object with this name; if it is absent, Find
		// returns null and dummy.transform throws.
		GameObject dummy = GameObject.Find("Dummy Camera Transform");		
		
		Transition transition = new Transition();
		transition.animateInDelay = delay;
		transition.velocity = 15;
		transition.transformTo = dummy.transform;
		
		return transition;
	}
	
	IEnumerator PullBackStripCoroutine(LineController strip)
	{
		yield return new WaitForSeconds(0.5f);
		if (strip != null)
		{
			strip.ForceUndo();
			// Waits for the undo animation to finish before reactivating the stripe's create
			// button over 0.15 s.
			while (strip.currentLineAction != LineController.LineAction.None)
				yield return null;
			strip.createLineButton.Activate(0.15f);
		}
	
	}
	
	IEnumerator NavOutCoroutine(float delay = 0)
	{
		// The stripes are disabled before the wait so nothing can trigger a second hint during it.
		foreach (var lc in stripes)
			lc.IsActive = false;
		yield return new WaitForSeconds(delay);
		NavigationManager.Instance.Back (BuildTransitionBackToLattice(0.0f));
	}
	
	IEnumerator AdjustRemainingTextCoroutine(int newValue)
	{
		// A clone keeps the old text and slides 3 units right while fading out. The real mesh
		// takes the new text, slides in from 3 units left and fades in, and the clone is destroyed
		// at the end.
		var oldRemaining = Instantiate(remaining) as EffectsMesh;
		oldRemaining.transform.parent = remaining.transform.parent;
		oldRemaining.transform.localPosition = remaining.transform.localPosition;
		
		Localize.SetFont(remaining.GetComponent<TextMesh>());
		remaining.Text = newValue.ToString() + " " + Localize.Get("remaining");
		
		var newEnd = remaining.transform.localPosition;
		var newStart = newEnd + Vector3.left * 3.0f;
		remaining.alpha = 0;
		
		var oldStart = remaining.transform.localPosition;
		var oldEnd = oldStart + Vector3.right * 3.0f;
		
		var duration = 0.5f;
		// t advances by this fixed step rather than real time, so 0.5 s takes about 30 steps.
		var frequency = 0.0166666666666666f;
		
		float t = 0.0f;
		while (t < duration)
		{
			var sequence = t / duration;
			remaining.alpha = Mathfx.Hermite(0, 1, sequence);
			remaining.transform.localPosition = Vector3x.Sinerp(newStart, newEnd, sequence);
			oldRemaining.alpha = Mathfx.Hermite(1, 0, sequence);
			oldRemaining.transform.localPosition = Vector3x.Sinerp(oldStart, oldEnd, sequence);

			yield return new WaitForSeconds(frequency);
			t += frequency;
		}
		
		Destroy(oldRemaining.gameObject);
	}
	
	public override IEnumerator Back ()
	{
		// Waits until the camera stops and no line is being drawn before leaving.
		while (Camera.main.GetComponent<CameraMover>().isMoving
		       || LineController.globalActiveLine != null)
			yield return null;
		NavOut();
	}
	
	public override void Initialize () {
		
		Localize.SetFont(remaining.GetComponent<TextMesh>());
		if (PlatformSettings.AreHintsPurchasable)
		{
			remaining.Text = HintsRemaining + " " + Localize.Get("remaining");
		}
		else
		{
			// With a fixed count there is nothing to show, so this note replaces it in smaller
			// text.
			remaining.Text = Localize.Get("(Prevents Perfect)");
			remaining.GetComponent<TextMesh>().characterSize *= 0.75f;
			// Removes the last entry of all three arrays together so stripes, titles and squares
			// stay aligned by index.
			Destroy(stripes[stripes.Length - 1].gameObject);
			Destroy(stripeTitles[stripeTitles.Length - 1].gameObject);
			Destroy(colorSquares[colorSquares.Length - 1].gameObject);
			System.Array.Resize(ref stripes, stripes.Length - 1);
			System.Array.Resize(ref stripeTitles, stripeTitles.Length - 1);
			System.Array.Resize(ref colorSquares, colorSquares.Length - 1);
		}
		
		title.alpha = 0;
		remaining.alpha = 0;
		frame.alpha = 0;
		
		foreach (var st in stripeTitles)
		{
			st.alpha = 0;
		}
		
		// colorScheme.colors must hold at least as many colors as there are stripes and squares.
		for (int i = 0; i < stripes.Length; i++)
		{
			stripes[i].InitializeForAutoLine(colorScheme.colors[i]);
		}
		
		
		for (int i = 0; i < colorSquares.Length; i++)
		{
			colorSquares[i].Initialize(colorScheme.colors[i], false);
		}
		
		
		colorsCollider.OnTriggerEntered += OnColorsCollider;
		numbersCollider.OnTriggerEntered += OnNumbersCollider;
		getMoreCollider.OnTriggerEntered += OnGetMoreCollider;
	}
	
	public override void UnFocus (float delay) {
		
	}
	public override void ReFocus (float delay) {
		
	}
	
	public override void AnimateIn (float delay) {
		
		StartCoroutine(AnimateInCoroutine(delay));
	}
	
	IEnumerator AnimateInCoroutine(float delay)
	{
		// Captured before the delay, while PreviousScreen still refers to the lattice.
		var lat = NavigationManager.Instance.PreviousScreen() as LatticeInstance;
		
		yield return new WaitForSeconds(delay);
		
		frame.Fade(1.0f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		
		var nextDelay = 0.2f;
		var squareStartDelay = 0.3f;
		var buttonStartDelay = 0.7f;
		for (int i = 0; i < colorSquares.Length; i++)
		{
			// Squares and stripes are matched by index. A hint stripe gets live buttons only if
			// the lattice reports hints available; otherwise its square shows an outline. For
			// example, i = 1 pops its square at 0.5 s and its buttons at 0.9 s.
			if ((stripes[i].name == "Color Hint Stripe" && lat.AvailableColorHints() > 0)
			    || (stripes[i].name == "Number Hint Stripe" && lat.AvailableNumberHints() > 0)
			    || stripes[i].name == "Get More Stripe")
			{
				colorSquares[i].AnimateIn(squareStartDelay + i * nextDelay, ColorSquare.PopInState.SolidFaded);
				stripes[i].AnimateButtonsIn(buttonStartDelay + i * nextDelay, 0.3f);
			}
			else
				colorSquares[i].AnimateIn(squareStartDelay + i * nextDelay, ColorSquare.PopInState.Outline);
		}
		
		var titleEnd = title.transform.localPosition;
		var titleStart = titleEnd + Vector3.left * 3.0f;
		title.Fade(1.0f, 0.5f);
		
		var remainingEnd = remaining.transform.localPosition;
		var remainingStart = remainingEnd + Vector3.left * 3.0f;
		remaining.Fade(1.0f, 0.5f);
		
		var stripeTitleStart = new Vector3[stripeTitles.Length];
		var stripeTitleEnd = new Vector3[stripeTitles.Length];
		for (int i = 0; i < stripeTitles.Length; i++)
		{
			EffectsMesh em = stripeTitles[i];
			stripeTitleEnd[i] = em.transform.localPosition;
			// Stripe titles slide in from the right, while the title and remaining text slide in
			// from the left.
			stripeTitleStart[i] = stripeTitleEnd[i] + Vector3.right * 3.0f;
			em.Fade(1.0f, 0.5f);
		}
		
		var duration = 0.5f;
		var frequency = 0.0166666666666666f;

		// The fades run on their own while this loop moves every label into place over 0.5 s.
		for (float t = 0; t < duration; t += frequency)
		{
			var sequence = t / duration;
			title.transform.localPosition = Vector3x.Sinerp(titleStart, titleEnd, sequence);
			
			remaining.transform.localPosition = Vector3x.Sinerp(remainingStart, remainingEnd, sequence);
			
			for (int i = 0; i < stripeTitles.Length; i++)
			{
				EffectsMesh em = stripeTitles[i];
				em.transform.localPosition = Vector3x.Sinerp(stripeTitleStart[i], stripeTitleEnd[i], sequence);
			}
			yield return new WaitForSeconds(frequency);
		}
	}
	
	public override void AnimateOut (float delay) {
		
	}
	
	public void NavOut () {
		
		StartCoroutine(NavOutCoroutine());
	}
}

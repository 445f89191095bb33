/*
 * Runs the wave screen: a size-by-size grid of colour-square buttons, one per lattice, tinted with
 * the last colour of the first lattice's scheme. Initialize builds the grid, the faded grid lines
 * (created once and kept on NavigationManager), the colour preview and the localized titles.
 * AnimateIn staggers the squares in, slides the titles and may open a trial or purchase dialog.
 * Picking a lattice animates every square out and counts ColorSquareBloopedOut events. Once that
 * count reaches the wave's lattice total, the squares are destroyed, the screen is deactivated and
 * the Lattice screen opens at the picked index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WaveInstance : ScreenInstance {
	
	public EffectsMesh 			title;
	public EffectsMesh			wave;
	public ColorSquareButton 	colorSquareButtonPrefab;
	public GameObject			fadedLinePrefab;
	public LatticeInstance		latticeInstancePrefab;
	public WaveColorPreview		waveColorPreviewUI;
	public Button				inputBlocker;
	public GameObject 			sellSetDialog;
	public GameObject			fullVersionDialog;
	private GameObject			instantiatedDialog;
	
	public	float 	appearDuration 	= 1f;
	/// <summary>
	/// Recomputed in Initialize from the grid size; this value is only a default.
	/// </summary>
	private float 	delayBetweenSquareAnimateIn = 0.1f;
	
	private List<ColorSquareButton> instantiatedColorSquareButtons	= new List<ColorSquareButton>();
	/// <summary>
	/// Reset in Initialize and incremented by every ColorSquareBloopedOut event, from any square.
	/// </summary>
	private int		bloopedOutCount;
	
	/// <summary>
	/// Zero means not yet captured; the first Initialize stores the authored scale so later calls
	/// scale from it instead of compounding the factor.
	/// </summary>
	private Vector3 originalScale = Vector3.zero;

	void OnEnable () {
		ColorSquareButton.LatticeSelected += LatticeSelectedHandler;
		ColorSquare.ColorSquareBloopedOut += ColorSquareBloopedOut;
		CloudManager.NewCloudDataProgressReceived += HandleCloudUpdate;
		screenType = NavigationManager.ScreenType.Wave;
	}
		
	void OnDisable () {
		ColorSquareButton.LatticeSelected -= LatticeSelectedHandler;
		ColorSquare.ColorSquareBloopedOut -= ColorSquareBloopedOut;
		CloudManager.NewCloudDataProgressReceived -= HandleCloudUpdate;
	}
	
	/// <summary>
	/// With a dialog open, Back only dismisses it; otherwise it undoes this wave's line on the
	/// previous Set screen. The wait of just over half a second keeps backCoroutineRunning true
	/// while that transition plays.
	/// </summary>
	public override IEnumerator Back ()
	{
		// wait for camera to get into position
		while (Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null)
			yield return null;
		
		if (instantiatedDialog != null) {	// the dialog is already open, cause it to close first
			instantiatedDialog.BroadcastMessage("OnPressedNo");
		}
		else {
			SetInstance previousScreen = NavigationManager.Instance.PreviousScreen().GetComponent<SetInstance>();
			previousScreen.waveLines[NavigationManager.currentWaveIndex].ForceUndo();
		}
		
		yield return new WaitForSeconds(.51f);
		backCoroutineRunning = false;
	}

	public override void Initialize()
	{
		StrataSoundManager.allowSquareBloops = false;
		bloopedOutCount = 0;
		
		if (originalScale == Vector3.zero) {
			originalScale = transform.localScale;
		}
		
		if (originalScale != transform.localScale) {
			transform.localScale = originalScale;
		}
		
		Set currentSet = NavigationManager.CurrentSet;
		int currentWaveIndex = NavigationManager.currentWaveIndex;
		
		Color myFinalColor = currentSet.waves[currentWaveIndex].lattices[0].colorScheme.colors.Last();
		
		int size = currentSet.waves[currentWaveIndex].size;
		// Spreads the squares' start times across appearDuration: size 3 gives 9 squares and 1/9 s
		// each, while size 5 gives 25, clamped to 20, so 0.05 s each and the last square starts at
		// 1.2 s.
		delayBetweenSquareAnimateIn = appearDuration / Mathf.Clamp(size*size, 9, 20);
	
		Vector3 pos = latticeInstancePrefab.GetFirstSquarePosition(size);
		float spacing = latticeInstancePrefab.squareSpacing;
		// Index i + j*size is row-major with row 0 at the top: for size 3, index 5 (i=2, j=1) sits
		// 2 spacings right and 1 spacing up from the first square's position.
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				ColorSquareButton square = Instantiate(colorSquareButtonPrefab) as ColorSquareButton;
				square.transform.parent = transform;
				square.myColorSquare.number.Text = (i + j * size).ToString();
				square.transform.localPosition = pos + new Vector3(i * spacing, (size-1-j) * spacing, 0);
				square.Initialize(myFinalColor, currentWaveIndex, i + j * size);
				instantiatedColorSquareButtons.Add(square);
			}
		}
		
		// Built once and kept on NavigationManager; later waves reuse the lines while that
		// reference is set.
		if (NavigationManager.Instance.fadedLinesForWaveAndLattice == null) {
			GameObject parent = new GameObject("Faded Line Container");
			// Subtracting Vector3.back moves the container 0.015 units along +z from this screen.
			parent.transform.position = transform.position - Vector3.back * 0.015f;
			NavigationManager.Instance.SetFadedLinesForWaveAndLattice(parent);
			
			// One vertical and one horizontal line per column, both starting at the first square's
			// position and stepping by spacing.
			for (int k=0; k< NavigationManager.CurrentSet.waves[NavigationManager.currentWaveIndex].size; k++) {
				GameObject line = Instantiate(fadedLinePrefab) as GameObject;
				line.transform.parent = parent.transform;
				line.transform.localPosition = new Vector3(pos.x + k * spacing, pos.y, 0);
				
				GameObject line2 = Instantiate(fadedLinePrefab) as GameObject;
				line2.transform.parent = parent.transform;
				line2.transform.localPosition = new Vector3(pos.x, pos.y + k * spacing, 0);
				line2.transform.Rotate(new Vector3(0,0,-90f));
			}

			parent.transform.localScale *= latticeInstancePrefab.GetScaleFactor(size);
			parent.BroadcastMessage("Hide"); // ensures that the lines are invisible
			parent.BroadcastMessage("FadeIn", 0.4f);
		}
		
		transform.localScale = originalScale * latticeInstancePrefab.GetScaleFactor(size);
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, 1f);

		if (waveColorPreviewUI != null) {
			Vector3 squareSpacing = new Vector3(spacing, spacing, 0) * 1.1f; // 10% buffer from square
			// Converts the preview's size into square units by dividing out spacing and the grid
			// scale, then steps back from the first square by that many 1.1-spacing steps on x and
			// y.
			float previewSize = waveColorPreviewUI.EstimatePreviewSize(latticeInstancePrefab) / spacing / latticeInstancePrefab.GetScaleFactor(size);
			waveColorPreviewUI.transform.localPosition = pos - squareSpacing * previewSize;
			
			// Divide out the ancestors' scale so the preview is not scaled by its parents.
			Vector3 previewScale = waveColorPreviewUI.transform.localScale;
			// lossyScale already includes the preview's own local scale, so this division leaves
			// its world scale near one on each axis.
			Vector3 ancestorScale = waveColorPreviewUI.transform.lossyScale;
			waveColorPreviewUI.transform.localScale = new Vector3(previewScale.x / ancestorScale.x,
				previewScale.y / ancestorScale.y, previewScale.z / ancestorScale.z);
			
			waveColorPreviewUI.Initialize(latticeInstancePrefab);
		}
		
		// Set the title
		Localize.SetFont(wave.GetComponent<TextMesh>());
		wave.Text = Localize.Get("Wave") + " " + (currentWaveIndex + 1).ToString();
		
		// Reparenting keeps the world transform, so setting scale one while unparented leaves the
		// text at unit world scale under the scaled parent.
		wave.transform.parent = null;
		wave.transform.localScale = Vector3.one;
		wave.transform.parent = transform;
		
		Localize.SetFont(title.GetComponent<TextMesh>());
		title.Text = Localize.Get(currentSet.setName);
		title.transform.parent = null;
		title.transform.localScale = Vector3.one;
		title.transform.parent = transform;
		
		
		LatticeHintState.ClearHintState();
	}
	
	public override void AnimateIn(float delay)
	{
		waveColorPreviewUI.AnimateIn(delay);
		
		// Each square's delay grows with its index, so squares appear in reading order.
		int size = NavigationManager.CurrentSet.waves[NavigationManager.currentWaveIndex].size;
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				instantiatedColorSquareButtons[i + j*size].AnimateIn(
						delay + (i + j * size) * delayBetweenSquareAnimateIn);
			}
		}
		
		StartCoroutine(AnimateInHelper (delay));
		
		// The trial lock dialog takes precedence; the sell dialog appears only when packs are
		// purchasable and the wave is not fully bought. Either dialog is placed two units toward
		// -z from the screen.
		if (PlatformSettings.IsTrialVersion && PlatformSettings.IsLockedForTrial)
		{
			instantiatedDialog = Instantiate(fullVersionDialog) as GameObject;
			instantiatedDialog.transform.position = transform.position - Vector3.forward * 2;
		}
		else if (PlatformSettings.AreLevelPacksPurchasable && NavigationManager.CurrentWave.AllPurchased == false)
		{
			instantiatedDialog = Instantiate(sellSetDialog) as GameObject;
			instantiatedDialog.transform.position = transform.position - Vector3.forward * 2;
		}
	}
	
	IEnumerator AnimateInHelper(float delay)
	{
		title.alpha = 0;
		wave.alpha = 0;
		
		// The title and wave label end just above and left of the active wave line's undo button,
		// and slide in from three units to the left.
		LineController activeWaveLine = (NavigationManager.Instance.MyPreviousScreen(this) as SetInstance).GetActiveWaveLine();
		Vector3 titleEndPos = activeWaveLine.undoLineButton.transform.position + Vector3.up * .65f + Vector3.left * 0.25f;
		Vector3 titleStartPos = titleEndPos - Vector3.right * 3;
		Vector3 waveEndPos = activeWaveLine.undoLineButton.transform.position + Vector3.up * .35f + Vector3.left * 0.25f;
		Vector3 waveStartPos = waveEndPos - Vector3.right * 3;
		
		yield return new WaitForSeconds(delay);
		StrataSoundManager.Instance.PlayWaveAppearSting();
		
		float duration = .3f;
		float frequency = 1f/60f;
		
		// About 18 steps of 1/60 s; the loop stops short of t = duration, so alpha is set to
		// exactly 1 afterwards.
		for (float t = 0; t < duration; t+= frequency) {
			float sequence = t / duration;
			title.alpha = sequence;
			title.transform.position = Vector3x.Sinerp(titleStartPos, titleEndPos, sequence);
			
			wave.alpha = sequence;
			wave.transform.position = Vector3x.Sinerp(waveStartPos, waveEndPos, sequence);
			
			yield return new WaitForSeconds(frequency);
		}
		title.alpha = 1;
		wave.alpha = 1;
	}
	
	public override void AnimateOut(float delay) 
	{ 
		waveColorPreviewUI.AnimateOut(0f);
		StartCoroutine(AnimateOutHelper());
	}
	
	/// <summary>
	/// Reactivates the hierarchy and rebuilds the grid, because WaitForBloopOuts destroyed the
	/// squares and deactivated the object; it also releases the input blocked by
	/// LatticeSelectedHandler.
	/// </summary>
	public override void ReFocus(float delay) {
		gameObject.SetActiveRecursively(true);
		Initialize();
		AnimateIn(delay);
		LatticeHintState.ClearHintState();
		inputBlocker.IsActive = false;
	}
	
	IEnumerator AnimateOutHelper()
	{
		(NavigationManager.Instance.PreviousScreen().GetComponent<SetInstance>()).
			HideNavStripe(NavigationManager.currentWaveIndex);
		
		StartCoroutine(AnimateOutTitle());
		
		// Holds the coroutine until the bloop-out count reaches the current lattice's length.
		while (bloopedOutCount < NavigationManager.CurrentLattice.lattice.Length)
			yield return null;
	}
	
	IEnumerator AnimateOutTitle()
	{
		title.alpha = 0;
		wave.alpha = 0;
		
		float duration = .3f;
		float frequency = 1f/60f;
		
		for (float t = 0; t < duration; t+= frequency) {
			
			float sequence = 1-(t / duration);
			title.alpha = sequence;
			wave.alpha = sequence;
			
			yield return new WaitForSeconds(frequency);
		}
		
		title.alpha = 0;
		wave.alpha = 0;
	}
	
	public void LatticeSelectedHandler(Lattice lattice)
	{
		// Input stays blocked until ReFocus runs.
		inputBlocker.IsActive = true;
		int currentWaveIndex = NavigationManager.currentWaveIndex;
		int size = NavigationManager.CurrentSet.waves[currentWaveIndex].size;
		int latticeIndex	= -1;
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				bool isThePressedLattice = (lattice == NavigationManager.CurrentSet.waves[currentWaveIndex].lattices[i + j*size]);
				// Every square animates out, with the pressed one flagged; latticeIndex stays -1
				// if the lattice is not in this wave.
				instantiatedColorSquareButtons[i + j*size].AnimateOut(isThePressedLattice);
				if (isThePressedLattice)
					latticeIndex = i + j * size;
			}
		}
		waveColorPreviewUI.AnimateOut(0);
		StartCoroutine(AnimateOutTitle());
		
		StartCoroutine(WaitForBloopOuts(latticeIndex));
	}
	
	IEnumerator WaitForBloopOuts(int latticeIndex)
	{
		// Waits for the count to equal the wave's lattice total exactly.
		while (bloopedOutCount != NavigationManager.CurrentSet.waves[NavigationManager.currentWaveIndex].lattices.Length)
			yield return null;
		
		// Destroys from the end so RemoveAt never shifts elements. The list is empty again before
		// the next Initialize appends a new grid, which AnimateIn indexes from zero.
		while (instantiatedColorSquareButtons.Count > 0) {
			Destroy(instantiatedColorSquareButtons[instantiatedColorSquareButtons.Count - 1].gameObject);
			instantiatedColorSquareButtons.RemoveAt(instantiatedColorSquareButtons.Count - 1);
		}
		gameObject.SetActive(false);
		
		NavigationManager.currentLatticeIndex = latticeIndex;
		NavigationManager.Instance.OpenScreen(NavigationManager.ScreenType.Lattice, null);
	}
	
	void HandleCloudUpdate()
	{
		foreach (ColorSquareButton cs in instantiatedColorSquareButtons) {
			// Resets every square to state 0 after a resume-triggered cloud merge, while this
			// screen is enabled.
			cs.ChangeState(0);
		}
	}
	
	void ColorSquareBloopedOut ()
	{
		bloopedOutCount++;	
	}
}

/*
 * Builds and runs one lattice puzzle screen. Initialize picks the lattice, places a square for
 * each filled grid cell and 2×size strips, then scales the screen, places its UI and logs a start
 * event. AnimateIn then either staggers strips and squares in, or plays the lattice's scripted
 * tutorial actions, and afterwards replays any saved hints. LateUpdate polls every frame whether
 * every square is matched and every strip is active; once both hold, it sets the lattice status,
 * unlocks the next lattice and shows the next-level UI. The hint methods reveal hint colors or
 * step numbers, count each use and snapshot the result through LatticeHintState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LatticeInstance : ScreenInstance
{
	/// <summary>
	/// Read once in AnimateSquaresInNormal to choose the "Restart Level" or the "Start Level"
	/// event, and reset to false there, so it has to be set before the screen is initialized.
	/// </summary>
	public static bool isRestart = false;

	public float squareSpacing = 1.4f;
	public float verticalStart = 0.5f;
	public float framepPadding = 0.4f;	// The distance between the final row/col of color and the outside frame
	public static Vector3 cameraOffset = (Vector3.down + Vector3.left) * 0.5f;
	public static event Action<LatticeStatus> LatticeFinished; 
	/// <summary>
	/// Each read has a side effect: it increments layer and returns an offset 0.01 further toward
	/// negative z. The first read gives -0.01 and the second -0.02, so two reads for one object
	/// skip a layer. DecreaseLayerCount steps layer back by one.
	/// </summary>
	public float NextLayerZOffset
	{
		get
		{
			layer++;
			return -layer * 0.01f;
		}
	}
	public void DecreaseLayerCount()
	{
		layer--;
	}
	public int NumberOfUndos
	{
		get;
		set;
	}
	public int NumberOfHintsUsed
	{
		get;
		set;
	}
	/// <summary>
	/// Null until Initialize assigns lattice.
	/// </summary>
	public ColorScheme colorScheme
	{
		get
		{
			if(lattice == null)
				return null;

			return lattice.colorScheme;
		}
	}

	private int layer;
	
	// Objects assigned in inspector
	public ColorSquare colorSquarePrefab;
	public LineController colorStripePrefab;
	public NavButtonController navButtonsPrefab;
	public NextLevelUI nextLevelUI;	
	public EffectsMesh tutorialText;
	public float centerVerticalOffset;
	public GameObject hintDialogPrefab;

	[HideInInspector]
	public NavButtonController instantiatedNavButtons;
	/// <summary>
	/// Squares are added in grid order and then shuffled outside the level editor, so list order
	/// drives only the AnimateIn stagger, not position.
	/// </summary>
	[HideInInspector]
	public List<ColorSquare> instantiatedColorSquares = new List<ColorSquare>();
	/// <summary>
	/// Not filled in this class; IsLatticeBeaten needs it to hold exactly 2×size strips.
	/// </summary>
	public List<LineController> activeColorStrips = new List<LineController>();
	/// <summary>
	/// The first lattice.size entries are columns and the next lattice.size are rows.
	/// RowAction.rowIndex, tutorial lineIndex and the LatticeHintState arrays all index into this
	/// order.
	/// </summary>
	public List<LineController> allColorStrips = new List<LineController>();
		
	private Lattice lattice;
	private DateTime startTimestamp;
	private GameObject instantiatedDialog;

	void OnEnable()
	{
		screenType = NavigationManager.ScreenType.Lattice;
	}

	void OnDestroy()
    {
		ConsoleController.Instance.Dismiss();
	}

	/// <summary>
	/// Reuses one empty object, found by name, as the camera's move target. It places that object
	/// at this screen's position plus cameraOffset (half a unit down and left), and the camera
	/// component that receives the Transition message does the move.
	/// </summary>
	void ShiftCameraDown(float animateInDelay = 0f)
	{
		var dummyCameraTransform = GameObject.Find("Dummy Camera Transform");
		if(dummyCameraTransform == null)
		{
			dummyCameraTransform = new GameObject("Dummy Camera Transform");
		}
		
		dummyCameraTransform.transform.position = transform.position + cameraOffset;

		Transition lensTransition = new Transition();
		lensTransition.transformTo = dummyCameraTransform.transform;
		lensTransition.animateInDelay = animateInDelay;
		lensTransition.velocity = 1f;
		
		Camera.main.SendMessage("Transition", lensTransition);
	}

	/// <summary>
	/// Waits until the camera stops moving and no line is being drawn. If another screen is
	/// current, it only clears the flag. When a hint dialog exists, Back shows the dialog instead
	/// of exiting, and backCoroutineRunning stays set through the 0.25 s wait.
	/// </summary>
	public override IEnumerator Back ()
	{
		while(Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null)
		{
			yield return null;
		}

		if(NavigationManager.Instance != null && NavigationManager.Instance.CurrentScreen().screenType != NavigationManager.ScreenType.Lattice)
		{
			backCoroutineRunning = false;
			yield break;
		}

		if(instantiatedDialog != null)
		{
			instantiatedDialog.BroadcastMessage("ShowMe");
		}
		else
		{
			instantiatedNavButtons.Exit();
			backCoroutineRunning = false;
		}

		yield return new WaitForSeconds(0.25f);
		
		backCoroutineRunning = false;
	}

	/// <summary>
	/// Cells are row-major: cell (row, square) is at index square + row*size, and -1 marks an empty
	/// cell. With size 3 and spacing 1.4, the first square sits at -1.4, so cell row 1, square 2
	/// goes to (1.4, 0) before the vertical offset. Empty cells get a clear placeholder square only
	/// in the editor with a level editor present.
	/// </summary>
	void InitializeColorSquares()
	{
		// Initialize color squares
        for(int row = 0; row < lattice.size; row++){
            for(int square = 0; square < lattice.size; square++){
                if(lattice.lattice[square + row * lattice.size] != -1){
                    Color squareColor = lattice.colorScheme.colors[lattice.lattice[square + row * lattice.size]];
                    
                    ColorSquare instantiatedSquare = Instantiate(colorSquarePrefab) as ColorSquare;
                    instantiatedSquare.transform.parent = transform;
                    instantiatedSquare.transform.localPosition = GetFirstSquarePosition() + new Vector3(square * squareSpacing, row * squareSpacing, 0);
                    instantiatedSquare.Initialize(squareColor, true);
					instantiatedColorSquares.Add(instantiatedSquare);
                }
                else if(LevelEditorManager.Instance != null && Application.isEditor){
                    ColorSquare instantiatedSquare = Instantiate(colorSquarePrefab) as ColorSquare;
                    instantiatedSquare.transform.parent = transform;
                    instantiatedSquare.transform.localPosition = GetFirstSquarePosition() + new Vector3(square * squareSpacing, row * squareSpacing, 0);
                    instantiatedSquare.Initialize(Color.clear, true);
					instantiatedColorSquares.Add(instantiatedSquare);
                }
            }
        }

		// Shuffle the squares outside the level editor
		if(LevelEditorManager.Instance == null)
		{
			// Swaps each index with a random one, so only the order in the list changes; each
			// square keeps the position it was already given.
			for(int i = 0; i < instantiatedColorSquares.Count; i++)
			{
				int swapIndex = UnityEngine.Random.Range(0, instantiatedColorSquares.Count);
				ColorSquare temp = instantiatedColorSquares[swapIndex];
				instantiatedColorSquares[swapIndex] = instantiatedColorSquares[i];
				instantiatedColorSquares[i] = temp;
			}
		}
	}

	void InitializePatternStripes()
	{
		// Initialize cols
        for(int stripeIndex = 0; stripeIndex < lattice.size; stripeIndex++){
            // Column strips step along x from the first square; row strips, below, step along y
            // and are turned -90° about z.
            LineController stripeInstance = Instantiate(colorStripePrefab) as LineController;
            stripeInstance.transform.parent = transform;
            stripeInstance.transform.localPosition = new Vector3(GetFirstSquarePosition().x + stripeIndex * squareSpacing, GetFirstSquarePosition().y, stripeInstance.transform.localPosition.z);
			allColorStrips.Add(stripeInstance);
        }
       
        // Initialize rows
        for(int stripeIndex = 0; stripeIndex < lattice.size; stripeIndex++){
            LineController stripeInstance = Instantiate(colorStripePrefab) as LineController;
            stripeInstance.transform.parent = transform;
            stripeInstance.transform.localPosition = new Vector3(GetFirstSquarePosition().x, GetFirstSquarePosition().y + stripeIndex * squareSpacing, stripeInstance.transform.localPosition.z);
            stripeInstance.transform.Rotate(new Vector3(0, 0, -90));
			allColorStrips.Add(stripeInstance);
        }
		
		// Each solution step labels its strip with its 1-based step number and its color, so the
		// third action shows 3. An action whose color index is outside the scheme gets no hint.
		for(int rowActionIndex = 0; rowActionIndex < lattice.rowActions.Length; rowActionIndex++)
		{
			RowAction rowAction = lattice.rowActions[rowActionIndex];
			LineController currentStrip = allColorStrips[rowAction.rowIndex];
			if(rowAction.colorIndex >= 0 && rowAction.colorIndex < lattice.colorScheme.colors.Length)
			{
				currentStrip.SetHint(rowActionIndex + 1, lattice.colorScheme.colors[rowAction.colorIndex]);
			}
		}
	}

	void AnimateSquaresInNormal()
	{
		// These are detached before the scale change so they keep their own scale, and are
		// reattached afterwards.
		nextLevelUI.transform.parent = null;
		tutorialText.transform.parent = null;
		
		transform.localScale *= GetScaleFactor();
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, 1f);
		
		// When the screen is wider than tall, 1.4 is added to the line length.
		float portraitAdjustment = ((float)Screen.width/(float)Screen.height) > 1f ? 1.4f : 0f;
		
		foreach(LineController lc in allColorStrips)
		{
			// The length and velocity range are divided by the line's world scale, so a line spans
			// 8 (or 9.4) world units whatever GetScaleFactor shrank the screen to.
			lc.line.length = (8f + portraitAdjustment) / lc.line.transform.lossyScale.x;
			lc.lineVelocityRange = new Rangef(lc.lineVelocityRange.min / lc.line.transform.lossyScale.x, lc.lineVelocityRange.max / lc.line.transform.lossyScale.x);
		}
		instantiatedNavButtons = Instantiate(navButtonsPrefab) as NavButtonController;
		instantiatedNavButtons.transform.parent = transform;
		// Puts the nav buttons on the diagonal past the last square: (size-1)*spacing, plus half a
		// square, plus the frame padding, plus 0.05 for each size above 2. For size 3 that is 2.8
		// + half the square's scale + 0.4 + 0.05.
		float navButtonOffsetDistance = (lattice.size - 1) * squareSpacing + colorSquarePrefab.transform.localScale.x * 0.5f + framepPadding + 0.05f * (lattice.size - 2);
		instantiatedNavButtons.transform.localPosition = GetFirstSquarePosition() + new Vector3(navButtonOffsetDistance, navButtonOffsetDistance, instantiatedNavButtons.transform.localPosition.z);
		instantiatedNavButtons.Initialize();
		
		ConsoleController.Instance.SetPosition(transform.position);
		if(GetScaleFactor() < 1f)
		{
			// Only scaled-down screens move the console down-left, by half the scale factor on
			// each axis.
			ConsoleController.Instance.transform.localPosition -= new Vector3(GetScaleFactor() / 2f, GetScaleFactor() / 2f, 0);
		}
		
		nextLevelUI.transform.parent = transform;
		tutorialText.alpha = 0f;
		tutorialText.transform.parent = transform;

		// Also reused as "Start Time UTC" in the Complete Level event.
		startTimestamp = System.DateTime.UtcNow;
		Hashtable analyticsTable = new Hashtable();
		analyticsTable.Add("Set Index", NavigationManager.currentSetIndex);
		analyticsTable.Add("Wave Index", NavigationManager.currentWaveIndex);
		analyticsTable.Add("Lattice Index", NavigationManager.currentLatticeIndex);
		analyticsTable.Add("Start Time UTC", startTimestamp.ToString());
		
		if(isRestart)
		{
			Analytics.LogEvent("Restart Level", analyticsTable);
			isRestart = false;
		}
		else
		{
			Analytics.LogEvent("Start Level", analyticsTable);
		}
		
		Localize.SetFont(tutorialText.GetComponent<TextMesh>());
		if(lattice.tutorial != null)
		{
			tutorialText.Text = Localize.Get(lattice.tutorial.GetLastText());
		}
	}

	/// <summary>
	/// lattice has to be set first because every later step reads it. Strips have to exist before
	/// AnimateSquaresInNormal, which rescales their lines.
	/// </summary>
	public override void Initialize()
	{
		if(Application.isEditor && LevelEditorManager.Instance != null)
		{
			lattice = LevelEditorManager.Instance.CurrentLattice;
		}
		else
		{
			lattice = NavigationManager.CurrentLattice;
		}

		NumberOfUndos = NumberOfHintsUsed = 0;

		ShiftCameraDown();

		InitializeColorSquares();
		InitializePatternStripes();

		AnimateSquaresInNormal();
	}
	
	public override void UnFocus(float delay)
	{
		base.UnFocus(delay);
		// An unfocused lattice swaps its nav buttons to a return button; ReFocus swaps back and
		// moves the camera again after the given delay.
		instantiatedNavButtons.SwapToReturnButton();
	}
	
	public override void ReFocus(float delay)
	{
		base.ReFocus(delay);
		instantiatedNavButtons.SwapFromReturnButton();
		ShiftCameraDown(delay);
	}
	
	public override void AnimateIn (float animationDelay)
	{
		StartCoroutine(AnimateInHelper(animationDelay));
	}
	
	/// <summary>
	/// The first branch plays the normal intro. Column i and row i animate together with delay
	/// i/size, so size 4 gives 0, 0.25, 0.5 and 0.75. Square k waits 0.25 + k*0.1/(size-1), so in
	/// size 3 square 4 waits 0.45. Any other current screen type runs the scripted tutorial, which
	/// reads lattice.tutorial without a null check.
	/// </summary>
	public IEnumerator AnimateInHelper(float animationDelay)
    {
		if(NavigationManager.Instance == null || NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Lattice)
		{
			for(int i = 0; i < lattice.size; i++)
		    {
				allColorStrips[i].AnimateButtonsIn(3f, ((float)i)/lattice.size);
				allColorStrips[lattice.size + i].AnimateButtonsIn(3f, ((float)i)/lattice.size);
		    }
			
			instantiatedNavButtons.AnimateIn(0f);
			ConsoleController.Instance.Activate(lattice);

			StrataSoundManager.Instance.PlayTransitionSting();
			foreach(ColorSquare square in instantiatedColorSquares)
			{
				square.AnimateIn(.25f + instantiatedColorSquares.IndexOf(square) * .1f / (lattice.size - 1), ColorSquare.PopInState.SolidFaded);
			}
			if(lattice.tutorial != null)
			{
				// Text appears at once when scripted actions follow, or over 1 s otherwise.
				float fadeLength = lattice.tutorial.tutorialActions.Length > 0 ? 0f : 1f;
				tutorialText.FadeIn(fadeLength);
			}
		}
		else
		{
			for(int i = 0; i < lattice.size; i++)
		    {
				allColorStrips[i].HideButtons(0f);
				allColorStrips[lattice.size + i].HideButtons(0f);
		    }
			instantiatedNavButtons.DisableButtons();
			
			foreach(ColorSquare square in instantiatedColorSquares)
			{
				square.AnimateIn(.25f + instantiatedColorSquares.IndexOf(square) * .1f / (lattice.size - 1), ColorSquare.PopInState.SolidFaded);
			}
			
			yield return new WaitForSeconds(.75f);
			StrataSoundManager.Instance.PlayTransitionSting();
			
			// Actions run in array order, and each waits delayToNextAction before the next one.
			foreach(Tutorial.TutorialAction action in lattice.tutorial.tutorialActions)
			{
				if(action.actionType == ActionType.CreateLine)
				{
					StrataSoundManager.Instance.PlayLineSound();
					allColorStrips[action.lineIndex].ForceCreate(lattice.colorScheme.colors[action.colorIndex]);
					allColorStrips[action.lineIndex].undoLineButton = null; // If its undone, show the color again.
				}
				else if(action.actionType == ActionType.UndoLine)
				{
					StrataSoundManager.Instance.PlayLineSound();
					allColorStrips[action.lineIndex].ForceUndo();
					allColorStrips[action.lineIndex].createLineButton = null; //If it's recreated, show the undo button.
				}
				else if(action.actionType == ActionType.ShowText)
				{
					// Visible text fades out for 0.5 s before it is replaced; hidden text is
					// swapped at once.
					if(tutorialText.alpha != 0f)
					{
						tutorialText.FadeOut(0.5f);
						yield return new WaitForSeconds(0.5f);
					}

					tutorialText.Text = Localize.Get(action.text);
					tutorialText.FadeIn(1f);
				}

				yield return new WaitForSeconds(action.delayToNextAction);
			}
		}
		
		// Re-enabled for every screen type; ShowNextLevelUI turns it off again.
		StrataSoundManager.allowSquareBloops = true;
		yield return new WaitForSeconds(1f);

		// Saved hints are replayed only after a further 1 s, once the strips have animated in.
		LatticeHintState.RestoreHintState(this);

		// The hint prompt appears only on set 1, wave 0, lattice 0, outside the tutorial, and once
		// per PlayerPrefs. It starts hidden, and Back shows it.
		if(screenType != NavigationManager.ScreenType.Tutorial && NavigationManager.currentSetIndex == 1 && NavigationManager.currentWaveIndex == 0 && NavigationManager.currentLatticeIndex == 0 && PlayerPrefs.GetInt("HasSeenHintPrompt", 0) == 0)
		{
			instantiatedDialog = Instantiate(hintDialogPrefab) as GameObject;
			instantiatedDialog.BroadcastMessage("Hide", SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.SetInt("HasSeenHintPrompt", 1);
		}
    }
	
	public override void AnimateOut (float animationDelay)
    {
		// Rigidbodies are removed first so the fading strips stop colliding. The 0.25 s destroy
		// delay matches the FadeOut length broadcast to the children.
		foreach(LineController controller in allColorStrips)
		{
			if(controller.line.rigidbody != null)
			{
				controller.line.rigidbody.detectCollisions = false;
				Destroy(controller.line.rigidbody);
			}
		}
		gameObject.BroadcastMessage("FadeOut", 0.25f, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject, 0.25f);
    }
	
	/// <summary>
	/// Once beaten, the status and unlock are applied again every frame. The IsShowing check guards
	/// the event, the UI and the achievement check, so they run only while the next-level UI is not
	/// yet showing.
	/// </summary>
	void LateUpdate()
	{
		if(IsLatticeBeaten())
		{
			if(IsLatticePerfect())
			{
				lattice.status = LatticeStatus.Perfected;
			}
			else if(lattice.status != LatticeStatus.Perfected) // Perfection can only be achieved once, never lost
			{
				lattice.status = LatticeStatus.Completed;
			}
			
			// Only a Locked next lattice is raised to Unlocked, so a completed or perfected one
			// keeps its status.
			if(NavigationManager.NextLattice != null && NavigationManager.NextLattice.status == LatticeStatus.Locked)
			{
				NavigationManager.NextLattice.status = LatticeStatus.Unlocked;
			}
			
			if(nextLevelUI.IsShowing == false)
			{
				// The event is skipped on tutorial screens and when no NavigationManager exists.
				if(NavigationManager.Instance != null && NavigationManager.Instance.CurrentScreen().screenType != NavigationManager.ScreenType.Tutorial)
				{
					if(LatticeFinished != null)
						LatticeFinished(lattice.status);
				}
				
				ShowNextLevelUI();
				if(AchievementChecker.Instance && NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Lattice)
				{
					AchievementChecker.Instance.CheckForAchievements();
				}
			}
		}
		else
		{
			// Once all squares match but some strips are still inactive, strips with no drawn
			// length are flagged as unused; any other state clears the flag.
			if(AreAllColoredSquaresCorrectlyCovered())
			{				
				ShowUnusedColorStrips();
			}
			else
			{
				HideUnusedColorStrips();
			}
		}
		
		// In tutorial lattices with index below 3, at most one new warning is raised per frame, on
		// the first square that has two or more ribbons, is not matched and has no warning yet.
		if(lattice.tutorial != null && NavigationManager.currentLatticeIndex < 3)
		{
			foreach(ColorSquare square in instantiatedColorSquares)
			{
				if(square.ribbonCount >= 2 && square.isMatched == false)
				{
					if(square.instantiatedWarning == null)
					{
						square.Exclaim();
						break;
					}
				}
			}
		}
	}
	
	void ShowNextLevelUI()
	{
		StrataSoundManager.Instance.FadeOutAllSounds(2f);
		StrataSoundManager.Instance.PlayWinSting();
		// The perfect sting plays on top of the win sting.
		if(IsLatticePerfect())
			StrataSoundManager.Instance.PlayPerfectSting();

		foreach(LineController controller in allColorStrips)
		{
			controller.HideButtons(0.15f);
		}

		ConsoleController.Instance.Dismiss();
		instantiatedNavButtons.Dismiss();
		nextLevelUI.Show(.3f);
		StrataSoundManager.allowSquareBloops = false;
		
		Hashtable analyticsTable = new Hashtable();
		analyticsTable.Add("Set Index", NavigationManager.currentSetIndex);
		analyticsTable.Add("Wave Index", NavigationManager.currentWaveIndex);
		analyticsTable.Add("Lattice Index", NavigationManager.currentLatticeIndex);
		analyticsTable.Add("Perfect", IsLatticePerfect().ToString());
		analyticsTable.Add ("Hints Used", NumberOfHintsUsed);
		analyticsTable.Add ("Undos Used", NumberOfUndos);
		analyticsTable.Add("Start Time UTC", startTimestamp.ToString());
		analyticsTable.Add ("End Time UTC", DateTime.UtcNow.ToString());
		Analytics.LogEvent("Complete Level", analyticsTable);
    }
	
	void ShowUnusedColorStrips()
	{
		foreach(LineController lc in allColorStrips)
		{
			if(lc.CurrentLineDistance <= 0)
			{
				lc.showUnusedHint = true;
			}
			else
			{
				lc.showUnusedHint = false;
			}
		}
	}
	
	void HideUnusedColorStrips()
	{
		foreach(LineController lc in allColorStrips)
		{
			lc.showUnusedHint = false;
		}
	}

	bool AreAllColoredSquaresCorrectlyCovered()
	{
		foreach(ColorSquare square in instantiatedColorSquares)
		{
			if(!square.IsMatched)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Unlike AreAllColoredSquaresCorrectlyCovered, this also requires every column and row strip
	/// to be active.
	/// </summary>
	bool IsLatticeBeaten()
	{
		foreach(ColorSquare square in instantiatedColorSquares)
		{
			if(square.IsMatched == false)
			{
				return false;
			}
		}
		
		if(activeColorStrips.Count != lattice.size * 2)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Any undo spoils perfection; hints spoil it only when PlatformSettings.AreHintsPurchasable is
	/// false.
	/// </summary>
	bool IsLatticePerfect()
	{
		if (NumberOfUndos > 0 || (NumberOfHintsUsed > 0 && !PlatformSettings.AreHintsPurchasable))
			return false;

		return true;
	}
	
	/// <summary>
	/// A rowCount of 0 means the lattice size. Size 4 with spacing 1.4 gives offset 2.1, which
	/// centers the grid on the origin. centerVerticalOffset is split equally over x and y, giving a
	/// diagonal shift of exactly that length.
	/// </summary>
	public Vector3 GetFirstSquarePosition(int rowCount = 0)
	{
		if(rowCount == 0)
			rowCount = lattice.size;
	
		float offset = ((float)rowCount - 1) * squareSpacing / 2;
		
		const float sqrttwo = 1.4142135f;
		
		float adjustedCenterVertOffset = centerVerticalOffset / sqrttwo;
		
		return new Vector3(-offset + adjustedCenterVertOffset, -offset + adjustedCenterVertOffset, 0);
	}
	
	/// <summary>
	/// Returns the ratio of a fixed reference width to this lattice's width across its corners.
	/// With spacing 1.4, padding 0.4 and a square scale of 1, the numerator is √2·2.8 − 0.5 ≈ 3.46.
	/// The denominator for size 4 is √2·(3·0.9 + 1.4) ≈ 5.80, giving about 0.60; size 2 gives about
	/// 1.06. Larger lattices therefore shrink.
	/// </summary>
	public float GetScaleFactor(int rowCount = 0)
	{
		if(rowCount == 0)
			rowCount = lattice.size;
	
		float targetWidthPercentage = 1f;
		
		const float framePaddingAdjustment = -0.5f;
		
		float springFromCornerToCornerWidthWithPadding = squareSpacing + colorSquarePrefab.transform.localScale.x + (framepPadding);
		
		const float sqrttwo = 1.4142135f;
		
		float widthAcrossCorners = sqrttwo * springFromCornerToCornerWidthWithPadding + (framePaddingAdjustment);
		
		float springFromEdgeToEdgeWidthWithPadding = (((float)rowCount - 1) * (squareSpacing + framePaddingAdjustment)) + (colorSquarePrefab.transform.localScale.x) + (framepPadding);
		
		float squareWidthAcrossCorners = sqrttwo * springFromEdgeToEdgeWidthWithPadding;
		
		return widthAcrossCorners * targetWidthPercentage/squareWidthAcrossCorners;
	}
	
	public void UpdateColorSquares()
	{
		// List index i is taken as grid cell i, which holds in the level editor, where every cell
		// gets a square and no shuffle runs.
		if(instantiatedColorSquares.Count > lattice.lattice.Length) // In case we un-double-back
		{
			return;
		}
		for(int i = 0; i < instantiatedColorSquares.Count; i++)
		{
			Color color = Color.clear;
			if(lattice.lattice[i] != -1)
			{
				// The shown color is the scheme color with alpha lowered by 0.5, and colorToMatch
				// adds the 0.5 back. An empty cell renders clear but gets a match color with alpha
				// 0.5.
				color = lattice.colorScheme.colors[lattice.lattice[i]] - new Color(0, 0, 0, 0.5f);
			}
			instantiatedColorSquares[i].renderer.material.color = color;
			instantiatedColorSquares[i].colorToMatch = color + new Color(0, 0, 0, 0.5f);
		}
	}
	
	void SolveAllButOne()
	{
		StartCoroutine(SolveAllButOneCoroutine());
	}
	
	/// <summary>
	/// Forces every solution step except the last, one per second; five row actions create four
	/// lines over about four seconds.
	/// </summary>
	IEnumerator SolveAllButOneCoroutine()
	{
		int index = 0;
		
		while(index < lattice.rowActions.Length - 1)
		{
			RowAction action = lattice.rowActions[index];
			allColorStrips[action.rowIndex].ForceCreate(lattice.colorScheme.colors[action.colorIndex]);
			yield return new WaitForSeconds(1);
			index++;
		}
	}

	/// <summary>
	/// Counts strips not yet showing a hint color; a size-3 lattice has 6 strips, so with 2 showing
	/// this returns 4.
	/// </summary>
	public int AvailableColorHints() {
		int hintsShowing = 0;
		foreach (LineController lineController in allColorStrips) {
			if (lineController.IsShowingHintColor()) {
				hintsShowing++;
			}
		}
		return allColorStrips.Count - hintsShowing;
	}

	/// <summary>
	/// Picks distinct random strips among those without a hint color, capped at how many remain.
	/// Every call counts as one hint use, even when nothing is left to reveal, and the snapshot
	/// lets a rebuilt screen restore the hints.
	/// </summary>
	public void RevealHintColors(int numberToReveal, float delay) {
		List<LineController> availableControllers = new List<LineController>();
		availableControllers.AddRange(allColorStrips);
		foreach (LineController lineController in allColorStrips) {
			if (lineController.IsShowingHintColor()) {
				availableControllers.Remove(lineController);
			}
		}

		// Limit the number availablee
		if (availableControllers.Count < numberToReveal) {
			numberToReveal = availableControllers.Count;
		}

		for (int i = 0; i < numberToReveal; i++) {
			int index = UnityEngine.Random.Range (0, availableControllers.Count);
			availableControllers[index].ShowHintColor(delay);
			availableControllers.RemoveAt(index);
		}

		NumberOfHintsUsed += 1;

		LatticeHintState.RecordHintState(this);

		Hashtable analyticsTable = new Hashtable();
		analyticsTable.Add("Set Index", NavigationManager.currentSetIndex);
		analyticsTable.Add("Wave Index", NavigationManager.currentWaveIndex);
		analyticsTable.Add("Lattice Index", NavigationManager.currentLatticeIndex);
		analyticsTable.Add("Hint Type", "Color");
		Analytics.LogEvent("Use Hint", analyticsTable);
	}

	public int AvailableNumberHints() {
		int hintsShowing = 0;
		foreach (LineController lineController in allColorStrips) {
			if (lineController.IsShowingHintText()) {
				hintsShowing++;
			}
		}
		return allColorStrips.Count - hintsShowing;
	}

	public void RevealHintNumbers(int numberToReveal, float delay) {
		// Numbers are revealed in solution order, skipping strips already showing text. Because
		// the count is checked only after a reveal, a request of 0 still reveals one.
		foreach (RowAction rowAction in lattice.rowActions) {
			LineController controller = allColorStrips[rowAction.rowIndex];
			if (!controller.IsShowingHintText()) {
				controller.ShowHintText(delay);
				numberToReveal--;
				if (numberToReveal <= 0) {
					break;
				}
			}
		}

		NumberOfHintsUsed += 1;

		LatticeHintState.RecordHintState (this);

		Hashtable analyticsTable = new Hashtable();
		analyticsTable.Add("Set Index", NavigationManager.currentSetIndex);
		analyticsTable.Add("Wave Index", NavigationManager.currentWaveIndex);
		analyticsTable.Add("Lattice Index", NavigationManager.currentLatticeIndex);
		analyticsTable.Add("Hint Type", "Number");
		Analytics.LogEvent("Use Hint", analyticsTable);
	}
}

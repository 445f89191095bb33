/*
 * Turns a swipe along one screen axis into the drawing or retraction of a Line, then lets the line
 * finish the motion on its own. CreateLine or UndoLine starts a swipe and claims the shared
 * globalActiveLine lock. OnTouchMove maps the finger's travel onto the line's axis as
 * currentDistance, and OnTouchEnd turns that travel into a speed and a LineAction that Update
 * plays out frame by frame. Finished game lines are pushed onto the lattice's activeColorStrips
 * stack, which LateUpdate reads to decide which line offers undo. Linked nextLine and previousLine
 * controllers animate in or out once the drawn length crosses trigger distances, so chains of
 * lines grow and shrink together.
 */
using UnityEngine;
using System.Collections;

public class LineController : Control
{
	/// <summary>
	/// Only one controller may own a swipe at a time. CreateLine and UndoLine refuse to start while
	/// this is set, and Update clears it only once the owner is idle and not swiping, so the lock
	/// covers both the touch and the automatic finish.
	/// </summary>
	public static LineController globalActiveLine;
	/// <summary>
	/// Raised after a draw finishes with a positive length and after every completed undo, passing
	/// the controller that changed.
	/// </summary>
	public static System.Action<LineController> LineDrawn = null;

	/// <summary>
	/// Drawn length, in path units, past which nextLine starts animating in;
	/// previousTriggerDistance is the threshold below which previousLine animates out while this
	/// line retracts.
	/// </summary>
	public float nextTriggerDistance = 1.0f;
	public float previousTriggerDistance = 0.2f;
	/// <summary>
	/// These three only matter when allowTap is false: below distanceOfNoReturn, a release slower
	/// than waddleVelocity or shorter than waddleDistance gets the negative minimum speed, so the
	/// motion reverses.
	/// </summary>
	public float distanceOfNoReturn = 2.0f;
	public float waddleDistance = .5f;
	public float waddleVelocity = 5f;
	/// <summary>
	/// While true, every release is clamped into lineVelocityRange, so even a tap with no travel
	/// finishes the line at the minimum speed.
	/// </summary>
	private bool allowTap = true;
	
	public bool swipeToCreate;
	public bool swipeToUndo;
	public bool isGameLine;
	public LineController nextLine;
	bool isNextLineTriggered = false;
	public LineController previousLine;
	bool isPreviousLineTriggered = false;

	public Line line;
	public Control createLineButton;
	public Control undoLineButton;
	public EffectsMesh createArrow;
	public EffectsMesh undoArrow;
	public Transform hintContainer;
	public EffectsMesh hintText;
	public EffectsMesh hintColor;
	public bool showUnusedHint = false;
	/// <summary>
	/// Counts down to the next pulse of the create button; Update holds it at unusedHintFrequency
	/// while the hint is off.
	/// </summary>
	float unusedHintTimer;
	float unusedHintFrequency = 1.5f;
	bool isSwiping = false;
	bool isCreating = false;
	bool isUndoing = false;
	bool hasAnimatedIn = false;
	
	/// <summary>
	/// Signed speed in units per second used by the per-frame LineAction handlers; a negative value
	/// makes a finishing draw shrink back and fade.
	/// </summary>
	float lineUpdateVelocity;
	public LineAction currentLineAction = LineAction.None;
	/// <summary>
	/// Release speeds are clamped into this range; min is also the speed for forced, interrupted
	/// and level-end motion.
	/// </summary>
	public Rangef lineVelocityRange = new Rangef(50.0f,200.0f);
	
	float timeStamp;
	/// <summary>
	/// Length currently drawn along the path. For a game line LateUpdate shows the create button
	/// only while this is zero or below.
	/// </summary>
	float currentDistance;
	Vector3 startTouchPosition;
	
	public float arrowAnimationFrequency = 3.0f;
	float arrowAnimationTimer;
	Vector3 createArrowBasePosition;
	Vector3 undoArrowBasePosition;
	/// <summary>
	/// Shared by all instances: each Start advances it by a fifth of the frequency and wraps to
	/// zero on reaching it, so with 3 seconds it steps 0.6, 1.2, 1.8, 2.4, then 0.
	/// </summary>
	public static float lastArrowAnimationStartTime = 0f;
	
	/// <summary>
	/// The axis and sign along which a swipe lengthens the line, set in Start from the transform's
	/// rotation; it stays PositiveX unless the up vector matches one of the four cardinal
	/// directions.
	/// </summary>
	LineDirection lineDirection = LineDirection.PositiveX;
	
	LatticeInstance latticeInstance;
	ColorScheme colorScheme;
	int colorIndex;

	/// <summary>
	/// The controller's colour is stored on the Line itself.
	/// </summary>
	private Color color
	{
		get { return line.color; }
		set { line.color = value; }
	}
	
	public float CurrentLineDistance
	{
		get{ return currentDistance; }
	}

	public void InitializeForAutoLine(Color _color)
	{
		// Turns this into a hidden non-game line in the given colour: line and arrows invisible,
		// buttons deactivated at once, and hasAnimatedIn cleared so LateUpdate leaves the buttons
		// alone.
		color = _color;
		line.alpha = 0f;
		isGameLine = false;

		if(swipeToCreate)
			createLineButton.Deactivate(0f);
		if(swipeToUndo)
			undoLineButton.Deactivate(0f);
		if(createArrow != null)
			createArrow.alpha = 0f;
		if(undoArrow != null)
			undoArrow.alpha = 0f;

		hasAnimatedIn = false;
	}

	public void Hide()
	{
		if(swipeToCreate)
			createLineButton.Deactivate(0f);
		if(swipeToUndo)
			undoLineButton.Deactivate(0f);
		line.Hide();
	}

	void Start()
	{
		// The colour scheme comes from the lattice being edited when the level editor has one,
		// otherwise from a LatticeInstance on the current navigation screen; without a scheme
		// colorIndex falls back to 0.
		if(LevelEditorManager.Instance != null && LevelEditorManager.Instance.CurrentLattice != null)
		{
			colorScheme = LevelEditorManager.Instance.CurrentLattice.colorScheme;
		}
		else if(NavigationManager.Instance.CurrentScreen() != null && NavigationManager.Instance.CurrentScreen().GetComponent<LatticeInstance>() != null)
		{
			colorScheme = NavigationManager.Instance.CurrentScreen().GetComponent<LatticeInstance>().colorScheme;
		}
		else
		{
			colorScheme = null;
		}
		
		if(colorScheme != null)
		{
			colorIndex = colorScheme.GetColorSchemeIndex(color);
		}
		else
		{
			colorIndex = 0;
		}

		// Game lines always get both swipe gestures and start with the undo button hidden.
		// latticeInstance is only assigned here, so non-game lines never read or change the
		// lattice's strip stack.
		if(isGameLine)
		{
			latticeInstance = transform.parent.GetComponent<LatticeInstance>();

			swipeToUndo = true;
			swipeToCreate = true;
			undoLineButton.Deactivate(0f);
			line.tag = "GameLine";
		}
		else
		{
			line.tag = "NavLine";
		}

		//Calculate direction
		float angle = Vector3.Angle(transform.up, Vector3.up);
		if(Mathf.Approximately(angle,90f))
		{
			angle *= Vector3.Dot(transform.up, Vector3.left);
		}
		
		if(Mathf.Approximately(angle,0f))
		{
			lineDirection = LineDirection.PositiveY;
		}
		else if(Mathf.Approximately(angle,90f))
		{
			lineDirection = LineDirection.NegativeX;
		}
		else if(Mathf.Approximately(angle,180f))
		{
			lineDirection = LineDirection.NegativeY;
		}
		else if(Mathf.Approximately(angle,-90f))
		{
			lineDirection = LineDirection.PositiveX;
		}

		if(lineDirection == LineDirection.NegativeY || lineDirection == LineDirection.PositiveY)
		{
			line.flipped = true;
		}
		
		lastArrowAnimationStartTime+=arrowAnimationFrequency/5f;
		if(lastArrowAnimationStartTime >= arrowAnimationFrequency)
		{
			lastArrowAnimationStartTime = 0f;
		}
		
		// The arrows' authored positions become the base for the slide in Update, and the arrows
		// start invisible.
		if(createArrow != null)
		{
			createArrowBasePosition = createArrow.transform.localPosition;
			createArrow.alpha = 0f;
		}
		
		if(undoArrow != null)
		{
			undoArrowBasePosition = undoArrow.transform.localPosition;
			undoArrow.alpha = 0f;
		}
		
		if(hintContainer != null)
		{
			hintText.gameObject.active = false;
			hintColor.gameObject.active = false;
		}
	}
	
	void Update()
	{
		switch(currentLineAction)
		{
		case LineAction.None:
			// Releases the shared lock once this line has no animation left and no finger down.
			if(globalActiveLine == this && !isSwiping)
			{
				globalActiveLine = null;
			}
			break;
			
		case LineAction.FinishCreatingLine:
			FinishCreatingLineUpdate();
			break;
		
		case LineAction.UndoLine:
			UndoLineUpdate();
			break;
		
		case LineAction.LevelEnd:
			LevelEndUpdate();
			break;
			
		default:
			break;
		}
		
		//Arrow animation
		
		arrowAnimationTimer -= Time.deltaTime;
		if(arrowAnimationTimer <= 0f)
		{
			arrowAnimationTimer = arrowAnimationFrequency;
		}
		
		float arrowLerp = arrowAnimationTimer/arrowAnimationFrequency;
		
		if(createLineButton != null && createArrow != null && createLineButton.IsActive)
		{
			if(undoArrow != null)
				undoArrow.alpha = 0f;
			
			// The arrow fades in over the first 20% of the cycle, keeps its alpha between 20% and
			// 40%, and fades out over the rest. With a 3 second cycle, 0.3 s in gives phase 0.1
			// and alpha 0.5; 2.1 s in gives arrowLerp 0.3 and alpha 0.3/0.6 = 0.5.
			float clampMin = 0.2f;
			float clampMax = 0.4f;
			if((1f-arrowLerp) < clampMin)
			{
				createArrow.alpha = Mathf.Lerp(0f,1f,(1f-arrowLerp)/clampMin);
			}
			else if((1f-arrowLerp) > clampMax)
			{
				createArrow.alpha = Mathf.Lerp (0f,1f,(arrowLerp)/(1.0f-clampMax));
			}
			
			// The slide direction is the arrow's normalized local position; the arrow is eased by
			// Vector3x.Sinerp from its base toward 0.35 units further out as the phase advances,
			// and jumps back when the timer restarts.
			Vector3 dir = createArrow.transform.localPosition.normalized;
			createArrow.transform.localPosition = createArrowBasePosition + Vector3x.Sinerp(Vector3.zero, dir*.35f, 1f - arrowLerp);
		}
		else if(undoLineButton != null && undoArrow != null && undoLineButton.IsActive)
		{
			if(createArrow != null)
				createArrow.alpha = 0f;
			
			float clampMin = 0.2f;
			float clampMax = 0.4f;
			if((1f-arrowLerp) < clampMin)
			{
				undoArrow.alpha = Mathf.Lerp(0f,1f,(1f-arrowLerp)/clampMin);
			}
			else if((1f-arrowLerp) > clampMax)
			{
				undoArrow.alpha = Mathf.Lerp (0f,1f,(arrowLerp)/(1.0f-clampMax));
			}
			
			Vector3 dir = undoArrow.transform.localPosition.normalized;
			undoArrow.transform.localPosition = undoArrowBasePosition + Vector3x.Sinerp(Vector3.zero, dir*.35f, 1f - arrowLerp);
		}

		//Hint animation
		if(showUnusedHint)
		{
			unusedHintTimer -= Time.deltaTime;
			if(unusedHintTimer <= 0f)
			{
				unusedHintTimer = unusedHintFrequency;

				if(NavigationManager.Instance.CurrentScreen().screenType != NavigationManager.ScreenType.Tutorial)
					StartCoroutine(UnusedHintCoroutine());
			}
		}
		else
		{
			unusedHintTimer = unusedHintFrequency;
		}
	}
	
	public void CreateLine(TouchRecorder.TouchRecord touchRecord)
	{
		// Ignored while another line owns a swipe or after HideButtons has cleared IsActive.
		if(globalActiveLine != null)
			return;

		if(!IsActive)
		{
			return;
		}

		globalActiveLine = this;

		OnTouchBegin(touchRecord);
		
		// Creating always starts from zero length and measures travel from the touch point, not
		// from the line's origin.
		currentDistance = 0f;
		isSwiping = true;
		isCreating = true;
		isUndoing = false;
		timeStamp = Time.time;
		
		startTouchPosition = GetWorldPositionOfTouch(line.transform.position.z, touchRecord);
		
		line.StartLine();
		
		// A game line takes the console's selected colour and moves to the lattice's next layer
		// depth; the undo button sits 0.001 lower in z so the pair keep a fixed depth order as
		// layers stack.
		if(isGameLine)
		{
			color = ConsoleController.Instance.SelectedColor;
			line.transform.localPosition = new Vector3(line.transform.localPosition.x, line.transform.localPosition.y, latticeInstance.NextLayerZOffset);
			undoLineButton.transform.localPosition = new Vector3(undoLineButton.transform.localPosition.x,undoLineButton.transform.localPosition.y,line.transform.localPosition.z-0.001f);
		}
	}
	
	public void UndoLine(TouchRecorder.TouchRecord touchRecord)
	{
		if(globalActiveLine != null)
			return;
		
		if(!IsActive)
		{
			return;
		}

		globalActiveLine = this;

		OnTouchBegin(touchRecord);
		
		// Undo starts from the full length; OnTouchMove then removes the finger's travel against
		// the line's direction.
		currentDistance = line.length;
		isSwiping = true;
		isCreating = false;
		isUndoing = true;
		timeStamp = Time.time;
		
		startTouchPosition = GetWorldPositionOfTouch(line.transform.position.z, touchRecord);
	}
	
	public override void OnTouchMove(TouchRecorder.TouchRecord touchRecord)
	{
		if(!isSwiping)
		{
			return;
		}
		
		base.OnTouchMove(touchRecord);

		// Only the touch's component along the line's axis counts. For PositiveX with length 5:
		// creating with the finger 2 units right gives 2; undoing with the finger 2 units left
		// gives 5 - (-2)(-1) = 3.
		Vector3 touchWorldPosition = GetWorldPositionOfTouch(line.transform.position.z, touchRecord);
		if(lineDirection == LineDirection.PositiveY || lineDirection == LineDirection.NegativeY)
		{
			float direction = (lineDirection == LineDirection.NegativeY) ? -1f : 1f;
			if(isCreating)
			{
				currentDistance = (touchWorldPosition.y - startTouchPosition.y)*direction;
			}

			if(isUndoing)
			{
				currentDistance = line.length - (touchWorldPosition.y - startTouchPosition.y)*-direction;
			}
		}
		else if(lineDirection == LineDirection.PositiveX || lineDirection == LineDirection.NegativeX)
		{
			float direction = (lineDirection == LineDirection.PositiveX) ? 1f : -1f;
			if(isCreating)
			{
				currentDistance = (touchWorldPosition.x - startTouchPosition.x)*direction;
			}

			if(isUndoing)
			{
				currentDistance = line.length - (touchWorldPosition.x - startTouchPosition.x)*-direction;
			}
		}

		line.DrawLineFromPathDistance(currentDistance);
	}
	
	public override void OnTouchEnd(TouchRecorder.TouchRecord touchRecord)
	{
		if(!isSwiping)
		{
			return;
		}
		
		base.OnTouchEnd(touchRecord);
		
		isSwiping = false;
		// Velocity is the average speed over the whole swipe: drawn length, or retracted length
		// when undoing, over elapsed time. Example: 3 units in 0.5 s gives 6, raised to 50 by the
		// default range; 6 units in 0.02 s gives 300, cut to 200.
		float velocity = 0f;

		if(isCreating)
		{
			velocity = currentDistance/(Time.time - timeStamp);
		}
		else if(isUndoing)
		{
			velocity = (line.length - currentDistance)/(Time.time - timeStamp);

			// With taps disallowed, an undo release that retracted nothing ends the gesture with
			// no animation queued.
			if(!allowTap && velocity <= 0f)
				return;

			// The strip leaves the lattice's stack as soon as the undo swipe is released, before
			// the retract animation runs.
			if(isGameLine)
			{
				if(latticeInstance.activeColorStrips.Count == 1)
				{
					latticeInstance.activeColorStrips.Clear();
				}
				else
				{
					latticeInstance.activeColorStrips.Remove(this);
				}
			}
		}

		if(allowTap || currentDistance >= distanceOfNoReturn)
		{
			velocity = Mathf.Clamp(velocity, lineVelocityRange.min, lineVelocityRange.max);
		}
		else
		{
			if(velocity < waddleVelocity)
			{
				velocity = -lineVelocityRange.min;
			}
			else
			{
				velocity = lineVelocityRange.Clamp(velocity);
			}

			if(currentDistance < waddleDistance)
				velocity = -lineVelocityRange.min;
		}

		lineUpdateVelocity = velocity;

		// The gesture decides which per-frame handler Update runs next, and each plays its own
		// sound.
		if(isCreating)
		{
			currentLineAction = LineAction.FinishCreatingLine;
			StrataSoundManager.Instance.PlayLineSound();
		}
		
		if(isUndoing)
		{
			currentLineAction = LineAction.UndoLine;
			StrataSoundManager.Instance.PlayMutedSound();
		}
	}
	
	public void ForceUndo()
	{
		// Retracts the whole line at the minimum speed without a touch; unlike an undo swipe it
		// leaves the strip stack and the shared lock as they are.
		currentDistance = line.length;
		isSwiping = false;
		isCreating = false;
		isUndoing = true;
		timeStamp = Time.time;
		lineUpdateVelocity = lineVelocityRange.min;
		currentLineAction = LineAction.UndoLine;
	}

	public void ForceCreate(Color c)
	{
		// Draws onward from the current currentDistance at the minimum speed; game lines are
		// recoloured and moved to the next layer as in CreateLine, with the undo button moved only
		// when present.
		line.StartLine();

		if(isGameLine)
		{
			color = c;
			line.transform.localPosition = new Vector3(line.transform.localPosition.x, line.transform.localPosition.y, latticeInstance.NextLayerZOffset);
			if(undoLineButton != null)
				undoLineButton.transform.localPosition = new Vector3(undoLineButton.transform.localPosition.x,undoLineButton.transform.localPosition.y,line.transform.localPosition.z-0.001f);
		}

		lineUpdateVelocity = lineVelocityRange.min;
		currentLineAction = LineAction.FinishCreatingLine;
	}

	public void NavLineInterrupt(bool goingForward)
	{
		// Does nothing while a draw or undo is already animating. Otherwise it resumes in the
		// requested direction at the last speed clamped into range, so a stored zero or negative
		// speed becomes the minimum.
		if(currentLineAction == LineAction.FinishCreatingLine || currentLineAction == LineAction.UndoLine)
			return;
		
		isSwiping = false;
		isCreating = goingForward;
		isUndoing = !goingForward;
		timeStamp = Time.time;
		lineUpdateVelocity = lineVelocityRange.Clamp(lineUpdateVelocity);
		currentLineAction = goingForward? LineAction.FinishCreatingLine : LineAction.UndoLine;
	}

	void LateUpdate()
	{
		// Runs only for active game lines whose buttons have animated in. The create button shows
		// only while nothing is drawn, and the undo button only while this line is the last entry
		// of activeColorStrips, so only the newest strip can be undone.
		if(hasAnimatedIn && IsActive && isGameLine)
		{
			if(createLineButton != null)
			{
				if(currentDistance > 0f && createLineButton.IsActive)
				{
					createLineButton.Deactivate(0.15f);
				}
				else if (currentDistance <= 0f && !createLineButton.IsActive)
				{
					createLineButton.Activate(0.15f);						
				}
			}
			
			if(undoLineButton != null)
			{
				if(latticeInstance.activeColorStrips.Count == 0 && undoLineButton.IsActive)
				{
					undoLineButton.Deactivate(0.15f);
				}
				else if(latticeInstance.activeColorStrips.Count > 0 && latticeInstance.activeColorStrips[latticeInstance.activeColorStrips.Count-1] == this && !undoLineButton.IsActive)
				{
					undoLineButton.Activate(0.15f);
				}
				else if(latticeInstance.activeColorStrips.Count > 0 && latticeInstance.activeColorStrips[latticeInstance.activeColorStrips.Count-1] != this && undoLineButton.IsActive)
				{
					undoLineButton.Deactivate(0.15f);
				}
			}
		}
	}
	
	void LevelEndUpdate()
	{
		// Moves the whole line upward at the minimum speed, using currentDistance as a countdown
		// from 10 to -10: 20 units, which at the default 50 per second takes 0.4 seconds.
		float distance = Time.deltaTime*lineVelocityRange.min;
		line.transform.localPosition = line.transform.localPosition + distance*Vector3.up;
		currentDistance = currentDistance - distance;
		
		if(currentDistance <= -10f)
		{
			LevelEndComplete();
		}
	}
	
	void LevelEndComplete()
	{
		currentLineAction = LineAction.None;
	}
	
	void FinishCreatingLineUpdate()
	{
		currentDistance = currentDistance + lineUpdateVelocity*Time.deltaTime;
		line.DrawLineFromPathDistance(currentDistance);

		// nextLine is started once per draw; the flag is cleared on completion so a later draw can
		// start it again.
		if(nextLine != null && !isNextLineTriggered && currentDistance > nextTriggerDistance)
		{
			nextLine.AnimateIn(0f);
			isNextLineTriggered = true;
		}
		
		// A draw ends on reaching the full length or, with a negative speed, on dropping below
		// zero.
		if(currentDistance >= line.length || currentDistance < 0f)
		{
			FinishCreatingLineCompleted();
		}
	}
	
	void FinishCreatingLineCompleted()
	{
		// A draw that shrank back to nothing fades the line and is not registered; any other
		// finish pushes a game line onto the strip stack and raises LineDrawn.
		if(currentDistance <= 0f)
		{
			line.Fade(false);
		}
		else
		{
			if(isGameLine)
			{
				latticeInstance.activeColorStrips.Add(this);
			}

			if(LineDrawn != null)
				LineDrawn(this);
		}

		// Only a full-length line swaps the create button for the undo button.
		if(line.length <= currentDistance)
		{
			if(undoLineButton != null)
				undoLineButton.Activate(0.15f);
			
			if(createLineButton != null)
				createLineButton.Deactivate(0.15f);
		}

		isNextLineTriggered = false;
		currentLineAction = LineAction.None;
	}
	
	void UndoLineUpdate()
	{
		currentDistance = currentDistance - lineUpdateVelocity*Time.deltaTime;
		line.DrawLineFromPathDistance(currentDistance);
		
		// Once this line is nearly gone, previousLine is told to retract too, once per undo, so a
		// chain unwinds back to front.
		if(previousLine != null && !isPreviousLineTriggered && currentDistance < previousTriggerDistance)
		{
			previousLine.AnimateOut(0f);
			isPreviousLineTriggered = true;
		}
		
		if(currentDistance <= 0f)
		{
			UndoLineComplete();
		}
	}
	
	void UndoLineComplete()
	{
		// Reached only from UndoLineUpdate with currentDistance at or below zero, so the reset
		// block at the end always runs; an overshoot below zero also fades the line. Game lines
		// lower the lattice's layer count, and NumberOfUndos counts each completed undo of a line
		// with a lattice.
		line.DrawLineFromPathDistance(0f);

		if(currentDistance < 0f)
		{
			line.Fade(false);
		}
		
		if(isGameLine)
		{
			transform.parent.GetComponent<LatticeInstance>().DecreaseLayerCount();
		}

		if(LineDrawn != null)
			LineDrawn(this);
		
		isPreviousLineTriggered = false;
		currentLineAction = LineAction.None;

		if(latticeInstance != null)
			latticeInstance.NumberOfUndos++;

		if(currentDistance <= 0f)
		{
			currentDistance = 0f;
			line.alpha = 0f;
			if(undoLineButton != null)
				undoLineButton.Deactivate(0.15f);
			if(createLineButton != null)
				createLineButton.Activate(0.15f);
		}
	}

	public void HideButtons(float fadeTime = 0.15f)
	{
		if(createLineButton != null && createLineButton.IsActive)
		{
			createLineButton.Deactivate(fadeTime);
		}
		if(undoLineButton != null && undoLineButton.isActive)
		{
			undoLineButton.Deactivate(fadeTime);
		}
		// Clearing IsActive makes CreateLine, UndoLine and TriggeredByController ignore input and
		// stops LateUpdate from restoring the buttons.
		IsActive = false;
	}
	
	public void InstantReset()
	{
		// Empties and hides the line at once without changing currentDistance or the buttons.
		line.alpha = 0f;
		line.DrawLineFromPathDistance(0f);
	}

	public void AnimateIn(float animationDelay)
	{
		StartCoroutine(AnimateInHelper(animationDelay));
	}

	public void AnimateButtonsIn(float startOffset, float delay = 0f)
	{
		StartCoroutine(AnimateButtonsInHelper(startOffset, delay));
	}

	public void AnimateOut(float animationDelay)
	{
		StartCoroutine(AnimateOutHelper(animationDelay));
	}
	
	IEnumerator AnimateInHelper(float delay)
	{
		// Waits the delay by summing frame times, so it resumes on the first frame at or past it.
		float timer = 0f;
		while(timer < delay)
		{
			yield return null;
			timer+=Time.deltaTime;
		}

		float velocity = 22.5f;
		// This local shadows the field, so the intro animation does not change the distance that
		// swipes and LateUpdate read.
		float currentDistance = 0f;
		// The line sound plays only when the line is within about 31.6 units of the camera in the
		// x-y plane, a squared distance under 1000.
		float xDist = Mathf.Abs(gameObject.transform.position.x - Camera.main.transform.position.x);
		float yDist = Mathf.Abs(gameObject.transform.position.y - Camera.main.transform.position.y);
		float sqrMag = xDist*xDist + yDist*yDist;
		if(sqrMag < 1000)
		{
			StrataSoundManager.Instance.PlayLineSound();
		}

		if(line.alpha != 1f)
			line.alpha = 1f;
		
		// Draws at a fixed 22.5 units per second and starts nextLine past nextTriggerDistance;
		// afterwards the undo button replaces the create button.
		while(currentDistance < line.length)
		{
			currentDistance = currentDistance + velocity*Time.deltaTime;
			line.DrawLineFromPathDistance(currentDistance);
			
			if(nextLine != null && !isNextLineTriggered && currentDistance > nextTriggerDistance)
			{
				nextLine.AnimateIn(0f);
				isNextLineTriggered = true;
			}
			yield return null;
		
		}


		if(swipeToCreate)
			createLineButton.Deactivate(0.15f);
		if(swipeToUndo)
			undoLineButton.Activate(0.15f);

		isNextLineTriggered = false;
	}
	
	IEnumerator AnimateOutHelper(float delay)
	{
		float timer = 0f;
		while(timer < delay)
		{
			yield return null;
			timer+=Time.deltaTime;
		}
		
		// Retracts from full length at 15 units per second, checking previousLine before each
		// step; afterwards the line is emptied and hidden, and only game lines get the create
		// button back.
		float velocity = 15f;
		float currentDistance = line.length;
		
		while(currentDistance > 0f)
		{
			if(previousLine != null && !isPreviousLineTriggered && currentDistance < previousTriggerDistance)
			{
				previousLine.AnimateOut(0f);
				isPreviousLineTriggered = true;
			}

			currentDistance = currentDistance - velocity*Time.deltaTime;
			line.DrawLineFromPathDistance(currentDistance);
			
			yield return null;
		}
		
		line.DrawLineFromPathDistance(0f);

		if(swipeToCreate && isGameLine)
			createLineButton.Activate(0.15f);
		if(swipeToUndo)
			undoLineButton.Deactivate(0.15f);
		
		isPreviousLineTriggered = false;

		line.alpha = 0f;
	}
	
	public void StartLevelEndAnimation()
	{
		// Starts the countdown that LevelEndUpdate runs down to -10, and hides both hints at once.
		currentDistance = 10f;
		currentLineAction = LineAction.LevelEnd;

		hintText.alpha = 0f;
		hintColor.alpha = 0f;
	}
	
	IEnumerator AnimateButtonsInHelper(float startOffset, float delay = 0f)
	{
		// The create button is hidden immediately, before the delay elapses.
		createLineButton.Deactivate(0f);

		float timer = 0f;
		while(timer < delay)
		{
			yield return null;
			timer+=Time.deltaTime;
		}

		float velocity = 3f;
		timer = 0f;
		// The button rises from startOffset below its resting place at 3 units per second, so an
		// offset of 1.5 takes 0.5 seconds. Restarting the arrow timer begins a fresh arrow cycle
		// as it appears.
		float duration = startOffset/velocity;

		Vector3 startPos = createLineButton.transform.localPosition;

		createLineButton.Activate(0.1f);

		arrowAnimationTimer = arrowAnimationFrequency;

		while(timer < duration)
		{
			createLineButton.transform.localPosition = startPos + Vector3.down * Mathfx.Sinerp(startOffset, 0f, timer/duration);
			timer+=Time.deltaTime;
			
			yield return null;
		}

		createLineButton.transform.localPosition = startPos;
		// From here on LateUpdate manages this line's buttons.
		hasAnimatedIn = true;
	}

	public void ShortenNavLine(float distance)
	{
		StartCoroutine(ShortenNavLineHelper(distance));
	}

	IEnumerator ShortenNavLineHelper(float distance)
	{
		// Retracts the drawn length by distance at 15 units per second through the field, so the
		// last frame's step can carry it slightly past finalDist; the undo button is hidden
		// meanwhile.
		float finalDist = currentDistance - distance;

		if(swipeToUndo)
			undoLineButton.Deactivate(0.15f);


		float velocity = -15f;
		
		while(currentDistance > finalDist)
		{
			currentDistance = currentDistance + velocity*Time.deltaTime;
			line.DrawLineFromPathDistance(currentDistance, false);

			yield return null;
		}
	}

	public void BringBackNavLine()
	{
		StartCoroutine(BringBackNavLineHelper());
	}

	IEnumerator BringBackNavLineHelper()
	{
		// Grows the line from wherever it is back to full length at 15 units per second, then
		// shows the undo button again.
		float velocity = 15f;
		
		while(currentDistance < line.length)
		{
			currentDistance = currentDistance + velocity*Time.deltaTime;
			line.DrawLineFromPathDistance(currentDistance, false);

			yield return null;
		}

		if(swipeToUndo)
			undoLineButton.Activate(0.15f);
	}

	public void SetHint(int number, Color c)
	{
		// Each hint part is updated only when it is assigned.
		if(hintText != null)
		{
			hintText.Text = number.ToString();
		}

		if(hintColor != null)
		{
			hintColor.color = c;
		}
	}

	public bool IsShowingHintText()
	{
		// Visibility follows whether the hint object is active, not its alpha, so this reads true
		// during the fade-in delay.
		if(hintText == null)
			return false;
		return hintText.gameObject.active;
	}

	public void ShowHintText(float delay)
	{
		if(hintText != null)
		{
			hintText.gameObject.SetActive(true);
			hintText.alpha = 0f;
			StartCoroutine(AnimateHintTextCoroutine(delay));
		}
	}

	IEnumerator AnimateHintTextCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		hintText.gameObject.active = true;
		hintText.alpha = 0f;
		// The text rises 3 units into its current position while fading in along a Hermite curve.
		Vector3 startPos = hintText.transform.localPosition - Vector3.up * 3f;
		Vector3 endPos = hintText.transform.localPosition;
		
		float duration = 0.5f;
		// t grows by a fixed 1/60 per step, so about 30 steps run whatever the frame rate; each
		// WaitForSeconds lasts at least a frame, so at low frame rates the fade takes longer than
		// 0.5 seconds.
		float frequency = 1f/60f;
		float t = 0f;

		while(t < duration)
		{
			float sequence = t/duration;
			hintText.alpha = Mathfx.Hermite(0f, 1f, sequence);
			hintText.transform.localPosition = Vector3x.Hermite(startPos, endPos, sequence);
			yield return new WaitForSeconds(frequency);
			t+=frequency;
		}
		
		// Snaps to the end values, since the last step stops short of sequence 1.
		hintText.alpha = 1f;
		hintText.transform.localPosition = endPos;
		yield break;
	}

	public bool IsShowingHintColor()
	{
		if(hintColor == null)
			return false;
		return hintColor.gameObject.active;
	}

	public void ShowHintColor(float delay)
	{
		if(hintColor != null)
		{
			hintColor.gameObject.SetActive(true);
			hintColor.alpha = 0f;
			StartCoroutine(AnimateHintColorCoroutine(delay));
		}
	}

	IEnumerator AnimateHintColorCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);

		hintColor.gameObject.active = true;
		hintColor.alpha = 0f;

		float duration = 0.5f;
		float frequency = 1f/60f;
		float t = 0f;
		
		while(t < duration)
		{
			// Same stepping as the text fade, but only alpha changes.
			float sequence = t/duration;
			hintColor.alpha = Mathfx.Hermite(0f, 1f, sequence);
			yield return new WaitForSeconds(frequency);
			t+=frequency;
		}
		
		hintColor.alpha = 1f;
		yield break;
	}

	IEnumerator UnusedHintCoroutine()
	{
		// Pulses the create button: t counts down, so sin(pi * t / duration) rises from near 0 to
		// 1 and back, growing the scale to 1.15 and back over 0.25 s, then shrinking toward 0.9
		// and back over 0.2 s.
		Vector3 startScale = createLineButton.transform.localScale;

		float duration = 0.25f;
		float frequency = 1f/60f;
		Rangef scaleRange = new Rangef(1f, 1.15f);
		for(float t = duration; t > 0; t-= frequency)
		{
			float sequence = Mathf.Sin(Mathf.PI*(t/duration));
			float scale = scaleRange.Lerp(sequence);
			
			// The arrow is detached while the button scales and then reattached; setting
			// Transform.parent keeps world position, rotation and scale, so the arrow is not
			// resized with the button.
			createArrow.transform.parent = null;
			createLineButton.transform.localScale = startScale * scale;
			createArrow.transform.parent = createLineButton.transform;

			yield return new WaitForSeconds(frequency);
		}

		duration = 0.2f;
		scaleRange = new Rangef(1f, 0.9f);
		for(float t = duration; t > 0; t-= frequency)
		{
			float sequence = Mathf.Sin(Mathf.PI*(t/duration));
			float scale = Mathfx.Hermite(scaleRange.min, scaleRange.max, sequence);
			
			createArrow.transform.parent = null;
			createLineButton.transform.localScale = startScale * scale;
			createArrow.transform.parent = createLineButton.transform;
						
			yield return new WaitForSeconds(frequency);
		}

		createArrow.transform.parent = null;
		createLineButton.transform.localScale = startScale;
		createArrow.transform.parent = createLineButton.transform;
	}

	/// <summary>
	/// The per-frame behaviour Update dispatches on; None means idle.
	/// </summary>
	public enum LineAction
	{
		None = 0,
		FinishCreatingLine = 1,
		UndoLine = 2,
		LevelEnd = 3
	}
	
	/// <summary>
	/// The direction in which a swipe must travel to lengthen the line.
	/// </summary>
	[System.Serializable]
	public enum LineDirection
	{
		PositiveX = 0,
		NegativeX = 1,
		PositiveY = 2,
		NegativeY = 3,
	}

	/// <summary>
	/// Draws in the console's selected colour; unlike CreateLine this path neither checks nor
	/// claims globalActiveLine.
	/// </summary>
	public override void TriggeredByController()
	{
		if(!IsActive)
		{
			return;
		}

        ForceCreate(ConsoleController.Instance.SelectedColor);
	}
	
}

/*
 * Shows one lattice of the current wave as a numbered colored square, picks how it pops in from
 * the lattice's status, and raises the static LatticeSelected event when the player taps or
 * triggers it. Initialize must run first because it looks up the lattice from
 * NavigationManager.CurrentSet. AnimateIn and ChangeState then map the status to a pop-in state,
 * and the first lattice (index 0) counts as playable even while locked. Update pulses a press-me
 * prompt on playable squares, and the touch handlers brighten the square while it is held.
 */
using UnityEngine;
using System;

//Requires a boxcollider to place under finger input
[RequireComponent (typeof (BoxCollider))]

public class ColorSquareButton : Control
{
	/// <summary>
	/// Static, so it is shared by every button; each subscriber receives the chosen lattice.
	/// </summary>
	public static Action<Lattice> LatticeSelected;
	private int latticeIndex;
	public ColorSquare myColorSquare;
	private Lattice lattice;
	/// <summary>
	/// Last status drawn, which lets ChangeState skip redrawing when nothing changed.
	/// </summary>
	private LatticeStatus status;
	/// <summary>
	/// Seconds gathered toward the next press-me prompt.
	/// </summary>
	private float timer = 0;
	
	public void Initialize (Color color, int waveIndex, int _latticeIndex)
	{
		latticeIndex = _latticeIndex;
		
		myColorSquare.Initialize (color, false);
		// Precondition: waveIndex and latticeIndex must be valid indices into the current set.
		lattice = NavigationManager.CurrentSet.waves[waveIndex].lattices[latticeIndex];
		
		
		// The label is 1-based, so index 0 shows "1".
		myColorSquare.number.Text = (latticeIndex + 1).ToString ();
	}
	
	public void AnimateIn(float delay)
	{
		// Once every lattice in the wave is completed, all squares are drawn solid whatever their
		// status, and only perfected ones get the tag.
		if (NavigationManager.CurrentWave.AllCompleted)
		{
			if (lattice.status == LatticeStatus.Perfected)
			{
				myColorSquare.perfectTagVisible = true;
			}
			myColorSquare.AnimateIn(delay, ColorSquare.PopInState.Solid);
		}
		else
		{
			status = lattice.status;
			
			switch (status)
			{
			case LatticeStatus.Locked:
				// A locked first lattice is drawn solid so it reads as playable; other locked
				// lattices show only an outline.
				if (latticeIndex == 0)
					myColorSquare.AnimateIn(delay, ColorSquare.PopInState.Solid);
				else 
					myColorSquare.AnimateIn(delay, ColorSquare.PopInState.Outline);
				break;
			case LatticeStatus.Unlocked:
				
				myColorSquare.AnimateIn(delay, ColorSquare.PopInState.Solid);
				break;
			case LatticeStatus.Completed:
				myColorSquare.AnimateIn(delay, ColorSquare.PopInState.SolidFaded);
				break;
			case LatticeStatus.Perfected:
				myColorSquare.perfectTagVisible = true;
				myColorSquare.AnimateIn(delay, ColorSquare.PopInState.SolidFaded);
				break;
			}
		}
	}
	
	public void ChangeState(float delay = 0)
	{
		// Returns early when the status is unchanged, so repeated calls do not re-animate.
		if (status == lattice.status)
			return;
		
		status = lattice.status;
		
		if (NavigationManager.CurrentWave.AllCompleted)
		{
			if (lattice.status == LatticeStatus.Perfected)
			{
				myColorSquare.perfectTagVisible = true;
			}
			myColorSquare.AnimateIn(delay, ColorSquare.PopInState.Solid);
		}
		else
		{
			switch (status)
			{
			case LatticeStatus.Locked:
				if (latticeIndex == 0)
					myColorSquare.ChangeState(delay, ColorSquare.PopInState.Solid);
				else 
					myColorSquare.ChangeState(delay, ColorSquare.PopInState.Outline);
				break;
			case LatticeStatus.Unlocked:
				
				myColorSquare.ChangeState(delay, ColorSquare.PopInState.Solid);
				break;
			case LatticeStatus.Completed:
				myColorSquare.ChangeState(delay, ColorSquare.PopInState.SolidFaded);
				break;
			case LatticeStatus.Perfected:
				myColorSquare.perfectTagVisible = true;
				myColorSquare.ChangeState(delay, ColorSquare.PopInState.SolidFaded);
				break;
			}
		}
	}
	
	public void Update()
	{
		if (lattice.status == LatticeStatus.Unlocked 
			|| (latticeIndex == 0 && lattice.status == LatticeStatus.Locked) )
		{
			// At 60 fps (deltaTime ≈ 0.0167) the timer needs about 120 frames to reach 2. The
			// frame that fires resets it without adding that frame's time.
			if (timer >= 2)
			{
				myColorSquare.BloopPressMePrompt ();
				timer = 0;
			}
			else
			{
				timer += Time.deltaTime;
			}
		}
		
	}
	
	public void AnimateOut(bool isSelected)
	{
		myColorSquare.BloopOut (isSelected);
	}
	
	
	public override void OnTouchBegin (TouchRecorder.TouchRecord touchRecord)
	{
		if (!IsActive)
			return;
		
		if ( lattice.IsUnlocked || latticeIndex == 0)
		{
			// Brightens by 0.25 while the square is held, and OnTouchEnd takes the same amount
			// back. Locked squares other than the first return before base.OnTouchBegin runs.
			myColorSquare.solid.alpha += 0.25f;
		}
		else
			return;
		
		base.OnTouchBegin (touchRecord);
	}
	
	public override void OnTouchEnd (TouchRecorder.TouchRecord touchRecord)
	{
		if (!isPressed)
			return; // This happens when you start a touch on a disabled control
		if (!IsActive)
			return;
		if (fingerID != touchRecord.fingerID)
			return;
		// The base release runs before the cancel checks below, so it runs for every matching
		// release whether or not a selection follows.
		base.OnTouchEnd (touchRecord);
		if (lattice.IsUnlocked || latticeIndex == 0)
		{
			myColorSquare.solid.alpha -= 0.25f;
		}
		if (lattice.status == LatticeStatus.Locked && latticeIndex != 0)
			return;
		// The release must land over the button; dragging off it cancels the selection.
		if (!IsTouching (touchRecord))
			return;
		if (LineController.globalActiveLine) // If user is trying to draw a new line, cancel this touch.
			return;
		if (LatticeSelected != null && lattice != null)
			LatticeSelected(lattice);
	}
	
	public override void TriggeredByController ()
	{
		// Uses the same gates as a touch release (active, playable, no line being drawn) but has
		// no touch position to check.
		bool validTriggerCondition = (IsActive && 
		                              !(lattice.status == LatticeStatus.Locked 
		  		                        && latticeIndex != 0) 
		                              && !LineController.globalActiveLine);
		
		if (!validTriggerCondition)
			return;
		
		if (lattice.status == LatticeStatus.Unlocked || latticeIndex == 0)
		{
			myColorSquare.solid.alpha -= 0.25f;
		}
		if (LatticeSelected != null && lattice != null)
			LatticeSelected(lattice);
		
	}
	
}

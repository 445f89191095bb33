/*
 * Plays lattices of the first set's second wave: picking colours, laying stripes by swipe, tap or
 * number key, and winning with perfect or completed status. It also covers undo, restart and exit,
 * the next-level preview and the ad after it. OpenDawnLattice completes the tutorial wave and runs
 * an optional callback on the first set before the set screen opens, so a test can set statuses or
 * platform flags the screens then use. Value reads an analytics event's parameter back from the
 * calls the host recorded.
 */
using System;
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Pick and play a lattice.</summary>
public class PlayTest : Play
{
	// Dawn's first wave (the tutorials) is done, so its second wave is open; the lattice of that index opens.
	static LatticeInstance OpenDawnLattice(int index, Action<Set> before = null)
	{
		TitleScreen title = Launch();
		Set dawn = SetManager.Instance.sets[0];
		foreach (Lattice l in dawn.waves[0].lattices) l.status = LatticeStatus.Completed;
		// Runs after Launch and before OpenSet, so the set screen and the wave squares reflect
		// whatever the callback changed.
		if (before != null) before(dawn);
		OpenWave(OpenSet(title, 0), 1);
		return OpenLattice(index);
	}

	static object Value(string eventName, string key)
	{
		// FindLast takes the latest matching event. Arguments 1 and 2 are read as parallel key and
		// value arrays, so keys [Perfect, Undos Used] with values [True, 0] give 0 for Undos Used.
		// A missing event or key makes the lookup throw.
		var call = AndroidJavaClass.calls.FindLast(c => c.Key.EndsWith("LogFlurryEvent") && (string)c.Value[0] == eventName);
		return ((string[])call.Value[2])[Array.IndexOf((string[])call.Value[1], key)];
	}

	[Fact]
	public void ASolvedLatticeIsPerfectedAndItsPreviewOpensTheNextAfterAnInterstitial()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Lattice data = NavigationManager.CurrentLattice;
		// Index 0 of wave two has the key Dawn.2.1, and its Start Level event records wave index
		// 1.
		Assert.Equal("Dawn.2.1", data.key);
		Assert.Equal("1", Value("Start Level", "Wave Index"));

		// The first stripe: its colour picked by touch, then swiped along.
		Wait(1);
		SelectColorButton[] pickers = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(SelectColorButton)), o => (SelectColorButton)o);
		// Sorting the pickers left to right makes the array index match the colour's index in the
		// scheme.
		Array.Sort(pickers, (a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		Tap(pickers[data.rowActions[0].colorIndex]);
		Assert.Equal(data.colorScheme.colors[data.rowActions[0].colorIndex], ConsoleController.Instance.SelectedColor);
		LineController first = lattice.allColorStrips[data.rowActions[0].rowIndex];
		Vector3 from = Camera.main.WorldToScreenPoint(first.createLineButton.transform.position);
		// The first stripe is swiped 120 pixels in two steps rather than tapped; afterwards its
		// drawn distance reaches the line's full length.
		Type(string.Format("down {0:0} {1:0}", from.x, from.y), string.Format("move {0:0} {1:0}", from.x, from.y + 60), string.Format("up {0:0} {1:0}", from.x, from.y + 120));
		Wait(0.6f);
		Assert.True(first.CurrentLineDistance >= first.line.length);
		// The remaining stripes are laid by number key and tap, in solution order.
		for (int i = 1; i < data.rowActions.Length; i++) Lay(lattice, data.rowActions[i].rowIndex, data.rowActions[i].colorIndex);
		Wait(2);

		// Solved in order with no undo or hint, the lattice is perfected and the next one
		// unlocked.
		Assert.Equal(LatticeStatus.Perfected, data.status);
		Assert.Equal(LatticeStatus.Unlocked, NavigationManager.NextLattice.status);
		Assert.True(lattice.nextLevelUI.IsShowing);
		Assert.Equal("True", Value("Complete Level", "Perfect"));
		Assert.Equal("0", Value("Complete Level", "Undos Used"));

		Tap(lattice.nextLevelUI);
		Wait(3);
		// The preview tap shows an interstitial before the next lattice. The old instance is
		// destroyed, which Unity's == reports as null.
		Assert.Contains("Chartboost: showing interstitial Core", Output);
		Assert.Equal(1, NavigationManager.currentLatticeIndex);
		Assert.IsType<LatticeInstance>(Current);
		Assert.True(lattice == null);
	}

	[Fact]
	public void RepeatedTapsOnThePreviewOpenOnlyTheNextLatticeAndTheGamepadGoesOnToo()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Solve(lattice, NavigationManager.CurrentLattice);
		Tap(lattice.nextLevelUI);
		Tap(lattice.nextLevelUI);
		Tap(lattice.nextLevelUI);
		Wait(4);
		// Three taps before the transition still advance exactly one lattice.
		Assert.Equal(1, NavigationManager.currentLatticeIndex);

		// The stick a little up and right of the middle picks the preview; Click goes on.
		Solve((LatticeInstance)Current, NavigationManager.CurrentLattice);
		// A small axis push selects the preview and Click activates it. The axis is then reset to
		// zero so nothing else is selected.
		Type("axis 0.07 -0.1", "button Click", "axis 0 0");
		Wait(4);
		Assert.Equal(2, NavigationManager.currentLatticeIndex);
		Assert.IsType<LatticeInstance>(Current);
	}

	[Fact]
	public void TheSquaresLineFollowsAStripeLaid()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		RowAction first = NavigationManager.CurrentLattice.rowActions[0];
		// Reports are printed before and after laying. Only the output after the first report is
		// matched, and it must hold a squares line ending in the laid colour's number: colour
		// index 2 gives /3.
		View.Report();
		int before = Output.Length;
		Lay(lattice, first.rowIndex, first.colorIndex);
		View.Report();
		Assert.Matches(@"\[squares\] .*/" + (first.colorIndex + 1), Output.Substring(before));
	}

	[Fact]
	public void StripesOutOfOrderDoNotWinAndAnUndoLosesPerfect()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Lattice data = NavigationManager.CurrentLattice;
		// Laid in reverse, some squares end up covered twice yet unmatched, so the lattice is not
		// won.
		for (int i = data.rowActions.Length - 1; i >= 0; i--) Lay(lattice, data.rowActions[i].rowIndex, data.rowActions[i].colorIndex);
		Wait(2);
		Assert.False(lattice.nextLevelUI.IsShowing);
		Assert.NotEqual(LatticeStatus.Completed, data.status);
		Assert.Contains(lattice.instantiatedColorSquares, s => s.ribbonCount == 2 && !s.IsMatched);

		// Undo each stripe, the last laid first: its squares are uncovered.
		for (int i = 0; i < data.rowActions.Length; i++)
		{
			// Each undo taps the most recently laid stripe, so stripes come off in reverse order.
			Tap(lattice.activeColorStrips[lattice.activeColorStrips.Count - 1].undoLineButton);
			Wait(0.6f);
		}
		Assert.Empty(lattice.activeColorStrips);
		Assert.All(lattice.instantiatedColorSquares, s => Assert.Equal(0, s.ribbonCount));
		Solve(lattice, data);
		Assert.Equal(LatticeStatus.Completed, data.status);
		// Undos Used counts the four undos above, and the status is Completed rather than
		// Perfected.
		Assert.Equal("4", Value("Complete Level", "Undos Used"));
	}

	[Fact]
	public void EveryStripeIsNeededToWin()
	{
		// Dawn.2.1 lays column 1 first; every square is matched without it, but it is not won.
		LatticeInstance lattice = OpenDawnLattice(0);
		Lattice data = NavigationManager.CurrentLattice;
		// Every row action except the first is laid.
		for (int i = 1; i < data.rowActions.Length; i++) Lay(lattice, data.rowActions[i].rowIndex, data.rowActions[i].colorIndex);
		Wait(2);
		Assert.All(lattice.instantiatedColorSquares, s => Assert.True(s.IsMatched));
		Assert.False(lattice.nextLevelUI.IsShowing);
		// Even with every square matched the lattice stays locked, and the skipped stripe flags
		// showUnusedHint.
		Assert.Equal(LatticeStatus.Locked, data.status);
		Assert.True(lattice.allColorStrips[data.rowActions[0].rowIndex].showUnusedHint);

		// Column 1 laid on top and undone: each square it leaves is matched again by the stripe beneath.
		Lay(lattice, data.rowActions[0].rowIndex, data.rowActions[0].colorIndex);
		Tap(lattice.activeColorStrips[lattice.activeColorStrips.Count - 1].undoLineButton);
		Wait(0.6f);
		Assert.All(lattice.instantiatedColorSquares, s => Assert.True(s.IsMatched));
	}

	[Fact]
	public void PerfectIsNeverLostAndOnlyALockedNextLatticeIsUnlocked()
	{
		// The callback marks this lattice Perfected and the next one Completed beforehand.
		LatticeInstance lattice = OpenDawnLattice(0, dawn => { dawn.waves[1].lattices[0].status = LatticeStatus.Perfected; dawn.waves[1].lattices[1].status = LatticeStatus.Completed; });
		Lattice data = NavigationManager.CurrentLattice;
		// The undo here would cost perfect on a fresh lattice. Yet the status stays Perfected, and
		// the next lattice keeps Completed instead of dropping back to Unlocked.
		Lay(lattice, 0, 0);
		Tap(lattice.allColorStrips[0].undoLineButton);
		Wait(0.6f);
		Solve(lattice, data);
		Assert.True(lattice.nextLevelUI.IsShowing);
		Assert.Equal(LatticeStatus.Perfected, data.status);
		Assert.Equal(LatticeStatus.Completed, NavigationManager.NextLattice.status);
	}

	[Fact]
	public void AHintLosesPerfectOnlyWhenHintsAreNotSold()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		// The hint count is set by hand rather than through the hint screen. While hints are sold,
		// perfect still stands.
		lattice.NumberOfHintsUsed = 1;
		Solve(lattice, NavigationManager.CurrentLattice);
		Assert.Equal(LatticeStatus.Perfected, NavigationManager.CurrentLattice.status);

		// Index 1 is opened here, and the callback turns off purchasable hints; a used hint then
		// drops the result to Completed.
		lattice = OpenDawnLattice(1, dawn => PlatformSettings.Instance.hintsPurchasable = false);
		lattice.NumberOfHintsUsed = 1;
		Solve(lattice, NavigationManager.CurrentLattice);
		Assert.Equal(LatticeStatus.Completed, NavigationManager.CurrentLattice.status);
	}

	[Fact]
	public void RestartReopensTheLatticeAndExitGoesBackToTheWave()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Wait(1);
		// Lays stripe 0 in colour 1, so the restart has a stripe to clear.
		Lay(lattice, 0, 1);
		Tap(lattice.instantiatedNavButtons.buttons[1].GetComponent<Button>());
		Wait(2);
		// The restart gives a new instance with no stripes and logs Restart Level.
		LatticeInstance restarted = (LatticeInstance)Current;
		Assert.NotSame(lattice, restarted);
		Assert.Empty(restarted.activeColorStrips);
		Assert.True(Logged("Restart Level"));
		Wait(1);
		// Nav button 0 exits to the wave, and Exit Level records lattice index 0.
		Tap(restarted.instantiatedNavButtons.buttons[0].GetComponent<Button>());
		Wait(3);
		Assert.IsType<WaveInstance>(Current);
		Assert.Equal("0", Value("Exit Level", "Lattice Index"));
	}

	[Fact]
	public void AfterTheWavesLastLatticeTheWaveComesBackAndABuyerSeesNoInterstitial()
	{
		// Marks the player as having paid, which should prevent the interstitial.
		PlayerPrefs.SetInt("Spent Real World Money", 1);
		// Index 3 is the wave's last lattice. The first three are completed and this one is
		// unlocked.
		LatticeInstance lattice = OpenDawnLattice(3, dawn => { for (int i = 0; i < 3; i++) dawn.waves[1].lattices[i].status = LatticeStatus.Completed; dawn.waves[1].lattices[3].status = LatticeStatus.Unlocked; });
		Solve(lattice, NavigationManager.CurrentLattice);
		Tap(lattice.nextLevelUI);
		Wait(4);
		Assert.DoesNotContain("showing interstitial", Output);
		Assert.IsType<WaveInstance>(Current);
		Assert.True(NavigationManager.CurrentWave.AllCompleted);
		Wait(1);
		Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(ColorSquareButton)), b => Assert.Equal(ColorSquare.PopInState.Solid, ((ColorSquareButton)b).myColorSquare.popInState));
		// Completing the second wave unlocks the third, at index 2 of the wave statuses.
		Assert.Equal(WaveStatus.Unlocked, SetManager.Instance.sets[0].GetWavesStatus()[2]);
	}
}

/*
 * Drives a lattice's hint screen through the host's typed input: opening it from the lattice's nav
 * buttons, spending colour and number hints, running out and buying more, the trial and
 * unsold-hint variants, and the one-time hint prompt. OpenDawnLattice marks the first set's first
 * wave completed and the second wave's second lattice unlocked, then walks title, set and wave, so
 * each test starts on an open lattice of wave two. OpenHints and Stripe then reach the hint
 * stripes by their object names. Each test starts from the base's fresh PlayerPrefs, so the count
 * begins at the five a first launch grants.
 */
using System;
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Hints.</summary>
public class HintTest : Play
{
	// hintsSold: the build's setting in the scene's PlatformSettings.
	static LatticeInstance OpenDawnLattice(int index, Scenes.Settings settings = null, bool hintsSold = true)
	{
		TitleScreen title = Launch(settings);
		// These are set only after Launch has built the scene, and OpenSet then reads the changed
		// statuses.
		PlatformSettings.Instance.hintsPurchasable = hintsSold;
		foreach (Lattice l in SetManager.Instance.sets[0].waves[0].lattices) l.status = LatticeStatus.Completed;
		// Also unlocks the wave's second lattice, so index 1 can be opened too.
		SetManager.Instance.sets[0].waves[1].lattices[1].status = LatticeStatus.Unlocked;
		OpenWave(OpenSet(title, 0), 1);
		return OpenLattice(index);
	}

	static HintsUI OpenHints(LatticeInstance lattice)
	{
		// Nav button 2 opens the hint screen. The three-second wait covers its transition, and if
		// the current screen is not a HintsUI the cast fails the test.
		Tap(lattice.instantiatedNavButtons.buttons[2].GetComponent<Button>());
		Wait(3);
		return (HintsUI)Current;
	}

	/// <summary>
	/// Array.Find returns null when no stripe has that name, and the caller's next member access
	/// then fails.
	/// </summary>
	static LineController Stripe(HintsUI hints, string name) { return Array.Find(hints.stripes, s => s.name == name); }

	[Fact]
	public void HintStripesShowColorsOrTheOrderAndCountDown()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Lattice data = NavigationManager.CurrentLattice;
		Wait(1);
		HintsUI hints = OpenHints(lattice);
		Assert.Equal("5 remaining", hints.remaining.Text);
		// A tap on the colour stripe spends one hint and returns to the lattice. The lattice then
		// shows as many hint-coloured strips as its size and logs a Use Hint event.
		Tap(Stripe(hints, "Color Hint Stripe").createLineButton);
		Wait(4);
		Assert.Same(lattice, Current);
		Assert.Equal(4, HintsUI.HintsRemaining);
		Assert.Equal(data.size, lattice.allColorStrips.FindAll(s => s.IsShowingHintColor()).Count);
		Assert.True(Logged("Use Hint"));

		hints = OpenHints(lattice);
		Assert.Equal("4 remaining", hints.remaining.Text);
		Tap(Stripe(hints, "Number Hint Stripe").createLineButton);
		Wait(4);
		Assert.Equal(3, HintsUI.HintsRemaining);
		// The numbers are those of the first stripes of the solution, in its order.
		for (int i = 0; i < data.rowActions.Length; i++)
		{
			// Row actions are walked in solution order. Only the first data.size of them show
			// their number, yet every strip's text holds its position: the third action's strip
			// reads 3.
			LineController strip = lattice.allColorStrips[data.rowActions[i].rowIndex];
			Assert.Equal(i < data.size, strip.IsShowingHintText());
			Assert.Equal((i + 1).ToString(), strip.hintText.Text);
		}

		// Escape leaves the hint screen without spending one.
		OpenHints(lattice);
		Type("key Escape");
		Wait(3);
		Assert.Same(lattice, Current);
		Assert.Equal(3, HintsUI.HintsRemaining);

		// The hints shown survive a restart, and are gone on the next lattice.
		Tap(lattice.instantiatedNavButtons.buttons[1].GetComponent<Button>());
		Wait(3);
		// Nav button 1 restarts into a new LatticeInstance, so the restarted screen is read from
		// Current rather than from the old reference.
		LatticeInstance restarted = (LatticeInstance)Current;
		Assert.Equal(data.size, restarted.allColorStrips.FindAll(s => s.IsShowingHintColor()).Count);
		Assert.Equal(data.size, restarted.allColorStrips.FindAll(s => s.IsShowingHintText()).Count);
		// Solve lays every stripe in solution order, which wins the lattice and shows the preview
		// tapped next.
		Solve(restarted, data);
		Tap(restarted.nextLevelUI);
		Wait(4);
		LatticeInstance next = (LatticeInstance)Current;
		// Index 1 shows the preview moved on to the following lattice; hints do not carry over to
		// it.
		Assert.Equal(1, NavigationManager.currentLatticeIndex);
		Assert.Empty(next.allColorStrips.FindAll(s => s.IsShowingHintColor() || s.IsShowingHintText()));
	}

	[Fact]
	public void WithNoHintsLeftTheStripePullsBackAndTheStoreIsAsked()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		// Setting the static count directly empties the hints without spending any.
		HintsUI.HintsRemaining = 0;
		HintsUI hints = OpenHints(lattice);
		LineController colors = Stripe(hints, "Color Hint Stripe");
		Tap(colors.createLineButton);
		Wait(3);
		// With none left, the hint screen stays current, the swiped stripe pulls back to zero, and
		// the pack is asked of the store and answered unpaid.
		Assert.Same(hints, Current);
		Assert.Equal(0f, colors.CurrentLineDistance);
		Assert.Contains("Google Play billing: purchase com.cysalix.strata.hints10", Output);
		Assert.Contains("Purchase failed: unpaid", Output);
		Assert.Equal(0, HintsUI.HintsRemaining);
		Assert.Empty(lattice.allColorStrips.FindAll(s => s.IsShowingHintColor()));
		Assert.True(colors.createLineButton.IsActive);

		// Paid (a test's own call), the hint pack is added; the swipe that bought it spends none.
		GoogleIAB.AnswerPaid(true);
		Tap(colors.createLineButton);
		Wait(3);
		// After AnswerPaid(true) the same swipe buys the pack. The count becomes exactly 10, so
		// the pack adds ten and this swipe spends none.
		Assert.Equal(10, HintsUI.HintsRemaining);
		Assert.Equal(1, PlayerPrefs.GetInt("Spent Real World Money"));
		// The count slides in anew and the old one is gone.
		Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)), t => ((TextMesh)t).text.EndsWith("remaining")));

		// The return arrow goes back to the lattice.
		Button back = lattice.instantiatedNavButtons.buttons[3].GetComponent<Button>();
		// Nav button 3 is the return arrow, active while the hint screen shows.
		Assert.True(back.IsActive);
		Tap(back);
		Wait(3);
		Assert.Same(lattice, Current);
	}

	[Fact]
	public void GetMoreAsksTheStoreOrInATrialShowsTheFullVersionDialog()
	{
		LatticeInstance lattice = OpenDawnLattice(0);
		Tap(Stripe(OpenHints(lattice), "Get More Stripe").createLineButton);
		Wait(2);
		Assert.Contains("Google Play billing: purchase com.cysalix.strata.hints10", Output);
		// Outside a trial, Get More asks the store for the pack, and unpaid billing leaves the
		// count at five.
		Assert.Equal(5, HintsUI.HintsRemaining);

		// Launches again, now with trialVersion set.
		lattice = OpenDawnLattice(0, new Scenes.Settings { trialVersion = true });
		Tap(Stripe(OpenHints(lattice), "Get More Stripe").createLineButton);
		Wait(2);
		FullVersionDialog dialog = Assert.IsType<FullVersionDialog>(UnityEngine.Object.FindObjectOfType(typeof(FullVersionDialog)));
		// The yes button is wired to the handler named OnPressedYesFromHints, and tapping it opens
		// the app's store page.
		Assert.Equal("OnPressedYesFromHints", dialog.yesButton.function);
		Tap(dialog.yesButton);
		Assert.Contains("Application.OpenURL: market://details?id=com.cysalix.strata", Output);
	}

	[Fact]
	public void HintsThatAreNotSoldAreUnlimitedAndHaveNoGetMore()
	{
		// Passing false clears hintsPurchasable after launch.
		LatticeInstance lattice = OpenDawnLattice(0, null, false);
		HintsUI hints = OpenHints(lattice);
		// Unsold hints show a warning in place of a count, only two stripes with no Get More, and
		// a count that reads 100 even after a hint is used.
		Assert.Equal("(Prevents Perfect)", hints.remaining.Text);
		Assert.Equal(2, hints.stripes.Length);
		Assert.Null(GameObject.Find("Get More Stripe"));
		Tap(Stripe(hints, "Color Hint Stripe").createLineButton);
		Wait(4);
		Assert.Equal(100, HintsUI.HintsRemaining);
		Assert.NotEmpty(lattice.allColorStrips.FindAll(s => s.IsShowingHintColor()));
	}

	[Fact]
	public void TheSecondSetsFirstLatticePromptsForHintsOnce()
	{
		// Opens the second set's first wave directly, with no statuses changed.
		TitleScreen title = Launch();
		OpenWave(OpenSet(title, 1), 0);
		LatticeInstance lattice = OpenLattice(0);
		Wait(2);
		// The dialog appears on its own two seconds after the lattice opens, and its Show Me
		// button leads to the hint screen.
		Assert.IsType<HintDialog>(UnityEngine.Object.FindObjectOfType(typeof(HintDialog)));
		Tap(GameObject.Find("Hint Dialog(Clone)/Show Me").GetComponent<Button>());
		Wait(3);
		Assert.IsType<HintsUI>(Current);
		Type("key Escape");
		Wait(3);
		// Nav button 0 leaves for the wave. Reopening the same lattice must not bring the dialog
		// back.
		Tap(lattice.instantiatedNavButtons.buttons[0].GetComponent<Button>());
		Wait(3);
		OpenLattice(0);
		Wait(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(HintDialog)));
	}
}

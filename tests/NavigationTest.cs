/*
 * Walks the screens between the title and a lattice: set screens joined by next-set lines, waves
 * opened from their lines, Escape going back up one level, and wave squares that show each
 * lattice's status. It also tests NavigationManager's set index at both ends. Several tests change
 * lattice statuses through SetManager before a set screen opens, and expect the screens to show
 * those statuses. ScenesSets loads the scene so a test can edit the sets before calling Launch.
 */
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Navigation and the set screen.</summary>
public class NavigationTest : Play
{
	[Fact]
	public void SwipingNavLinesWalksTheSetsAndTheWavesAndEscapeComesBack()
	{
		SetInstance set1 = OpenSet(Launch(), 0);
		Assert.Equal("Set 1 of 4", set1.setNumber.Text);
		// The camera has panned to centre on the set, within two decimal places.
		Assert.Equal(set1.transform.position.x, Camera.main.transform.position.x, 2);
		WaveInstance wave = OpenWave(set1, 0);
		Assert.Equal("Wave 1", wave.wave.Text);
		Type("key Escape");
		Wait(3);
		Assert.Same(set1, Current);

		Tap(set1.nextSetLine.createLineButton);
		Wait(3);
		SetInstance set2 = (SetInstance)Current;
		Assert.Equal("Set 2 of 4", set2.setNumber.Text);
		// The second set is named Tide.
		Assert.Equal("Tide", NavigationManager.CurrentSet.setName);

		// The next launch crawls back to the last set viewed once the title's line is swiped.
		OpenSet(Launch(), 0);
		// OpenSet with index 0 only swipes the title line, yet after the wait the current set is
		// Tide again, the last one viewed.
		Wait(3);
		Assert.Equal("Tide", NavigationManager.CurrentSet.setName);
		Type("key Escape");
		Wait(3);
		Type("key Escape");
		Wait(3);
		Assert.IsType<TitleScreen>(Current);
		// Going back to the title clears the current set.
		Assert.Null(NavigationManager.CurrentSet);
	}

	[Fact]
	public void EscapeStillWorksAfterLeavingALatticeOrPressingItOnATutorial()
	{
		TitleScreen title = Launch();
		// Completing the first wave opens the second, whose first lattice is played here.
		foreach (Lattice l in SetManager.Instance.sets[0].waves[0].lattices) l.status = LatticeStatus.Completed;
		SetInstance set = OpenSet(title, 0);
		OpenWave(set, 1);
		OpenLattice(0);
		Type("key Escape");
		Wait(3);
		Assert.IsType<WaveInstance>(Current);
		Type("key Escape");
		Wait(3);
		Assert.Same(set, Current);

		// On a tutorial whose script has ended, Escape stays; after "Try It" it leaves the lattice.
		OpenWave(set, 0);
		LatticeInstance demo = OpenLattice(0);
		// Sixteen seconds lets the tutorial's script run to its end before Escape is tried.
		Wait(16);
		Type("key Escape");
		Wait(1);
		Assert.Same(demo, Current);
		// On the tutorial, the next-level UI acts as its Try It.
		Tap(demo.nextLevelUI);
		Wait(3);
		Type("key Escape");
		Wait(3);
		Assert.IsType<WaveInstance>(Current);
	}

	[Fact]
	public void WaveSquaresShowEachStatusAndThePerfectSetItsCrown()
	{
		// First set: wave 0 perfected, wave 1 completed, wave 2 with one lattice completed, and
		// wave 3 untouched.
		Set dawn = ScenesSets()[0];
		foreach (Lattice l in dawn.waves[0].lattices) l.status = LatticeStatus.Perfected;
		foreach (Lattice l in dawn.waves[1].lattices) l.status = LatticeStatus.Completed;
		dawn.waves[2].lattices[0].status = LatticeStatus.Completed;
		SetInstance set = OpenSet(Launch(), 0);
		Wait(2);
		// These map to solid with a perfect tag, plain solid, solid faded and outline. The crown
		// stays hidden while any wave is short of perfected.
		Assert.Equal(ColorSquare.PopInState.Solid, set.colorSquares[0].popInState);
		Assert.True(set.colorSquares[0].perfectTagVisible);
		Assert.Equal(ColorSquare.PopInState.Solid, set.colorSquares[1].popInState);
		Assert.False(set.colorSquares[1].perfectTagVisible);
		Assert.Equal(ColorSquare.PopInState.SolidFaded, set.colorSquares[2].popInState);
		Assert.Equal(ColorSquare.PopInState.Outline, set.colorSquares[3].popInState);
		Assert.Equal(0f, set.perfectCrown.alpha);

		// A touch that starts on a wave's square and ends off it leaves the square as it was.
		OpenWave(set, 2);
		ColorSquare first = WaveSquare(0).myColorSquare;
		float alpha = first.solid.alpha;
		Vector3 at = Camera.main.WorldToScreenPoint(first.transform.position);
		// Down on the square and up at 1000,20, far from it.
		Type(string.Format("down {0:0} {1:0}", at.x, at.y), "up 1000 20");
		Assert.Equal(alpha, first.solid.alpha);

		// Coming back from a wave refreshes the squares.
		foreach (Wave w in dawn.waves)
			foreach (Lattice l in w.lattices) l.status = LatticeStatus.Perfected;
		// Every wave is perfected while the wave screen is open, so the return must rebuild the
		// squares and show the crown.
		Type("key Escape");
		Wait(5);
		for (int i = 0; i < 4; i++)
			Assert.Equal(ColorSquare.PopInState.Solid, set.colorSquares[i].popInState);
		Assert.Equal(1f, set.perfectCrown.alpha);
	}

	static Set[] ScenesSets()
	{
		// Loads the scene so SetManager.Instance exists, and returns the sets array that later
		// screens read.
		Scenes.Game();
		return SetManager.Instance.sets;
	}

	[Fact]
	public void GotoNextAndPreviousSetStopAtTheEnds()
	{
		Scenes.Game();
		// Index 3 is the last of four sets, so GotoNextSet leaves it there and NextSet is null.
		// From 0, GotoPreviousSet goes to -1 and stays there, and LastSetViewed reports -1 too.
		NavigationManager.currentSetIndex = 3;
		NavigationManager.GotoNextSet();
		Assert.Equal(3, NavigationManager.currentSetIndex);
		Assert.Null(NavigationManager.NextSet);
		NavigationManager.currentSetIndex = 0;
		NavigationManager.GotoPreviousSet();
		Assert.Equal(-1, NavigationManager.currentSetIndex);
		NavigationManager.GotoPreviousSet();
		Assert.Equal(-1, NavigationManager.currentSetIndex);
		Assert.Equal(-1, NavigationManager.LastSetViewed);
	}

	[Fact]
	public void TheMoreSetsPromptShowsOnceOnACompleteThirdSet()
	{
		// Marks the third set as bought, so its waves open without a sell dialog.
		PlayerPrefs.SetInt("EmberPurchased", 1);
		Set ember = ScenesSets()[2];
		foreach (Wave w in ember.waves)
			foreach (Lattice l in w.lattices) l.status = LatticeStatus.Completed;
		TitleScreen title = Launch();
		SetInstance set2 = OpenSet(title, 1);
		Tap(set2.nextSetLine.createLineButton);
		Wait(3);
		// The step from the second set to the third passes through the upsell screen.
		Assert.IsType<UpsellSetInstance>(Current);
		Tap(((UpsellSetInstance)Current).nextSetLine.createLineButton);
		Wait(3);
		SetInstance set3 = (SetInstance)Current;
		Assert.Equal("Ember", NavigationManager.CurrentSet.setName);
		// There is no prompt on arrival. It appears only after returning from a wave of the
		// complete set, and moreSetPrompt records that it was shown.
		Assert.Null(Object.FindObjectOfType(typeof(NewSetDialog)));
		OpenWave(set3, 0);
		Type("key Escape");
		Wait(3);
		Assert.NotNull(Object.FindObjectOfType(typeof(NewSetDialog)));
		Assert.Equal(1, PlayerPrefs.GetInt("moreSetPrompt"));
		Wait(1);
		// The More button moves on to the fourth set, Frost, and closes the dialog.
		Tap(GameObject.Find("New Set Dialog(Clone)/More").GetComponent<Button>());
		Wait(4);
		Assert.Equal("Frost", NavigationManager.CurrentSet.setName);
		Assert.Null(Object.FindObjectOfType(typeof(NewSetDialog)));
	}
}

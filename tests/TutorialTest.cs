using UnityEngine;
using Xunit;

/// <summary>Tutorial lattices.</summary>
public class TutorialTest : Play
{
	/// <summary>
	/// Earlier lattices of the first wave are completed so that the one at this index can be
	/// opened.
	/// </summary>
	static LatticeInstance OpenTutorial(int index)
	{
		TitleScreen title = Launch();
		for (int i = 0; i < index; i++) SetManager.Instance.sets[0].waves[0].lattices[i].status = LatticeStatus.Completed;
		OpenWave(OpenSet(title, 0), 0);
		return OpenLattice(index);
	}

	[Fact]
	public void ATutorialPlaysItsStripesAndTextsThenTryItOpensTheSameLattice()
	{
		LatticeInstance demo = OpenTutorial(0);
		Tutorial tutorial = NavigationManager.CurrentLattice.tutorial;
		Assert.Equal(NavigationManager.ScreenType.Tutorial, demo.screenType);
		// These waits follow the demo's timed script.
		Wait(2);
		Assert.Equal(tutorial.tutorialActions[0].text, demo.tutorialText.Text);
		Wait(5);
		// Column 0 laid in colour 1, then the rows: the second in a wrong colour, undone and laid again.
		Assert.Equal(NavigationManager.CurrentLattice.colorScheme.colors[1], demo.allColorStrips[0].line.color);
		// The strip laid again after the undo is left active.
		Assert.Contains(demo.allColorStrips[3], demo.activeColorStrips);
		Wait(8);
		Assert.Equal(tutorial.GetLastText(), demo.tutorialText.Text);
		Assert.True(demo.nextLevelUI.IsShowing);
		Assert.Equal("Try It", demo.nextLevelUI.nextText.Text);

		Tap(demo.nextLevelUI);
		Wait(3);
		LatticeInstance play = (LatticeInstance)Current;
		Assert.Equal(NavigationManager.ScreenType.Lattice, play.screenType);
		Assert.Equal(0, NavigationManager.currentLatticeIndex);
		Assert.Equal(tutorial.GetLastText(), play.tutorialText.Text);
		// The demo's last text carries over into Try It, fully visible.
		Assert.Equal(1f, play.tutorialText.alpha);
		Button hint = play.instantiatedNavButtons.buttons[2].GetComponent<Button>();
		Assert.Equal("Hint", hint.function);
		// The hint button is present but inactive in a tutorial's Try It.
		Assert.False(hint.IsActive);

		// Won, its preview opens the next lattice, a tutorial too.
		Solve(play, NavigationManager.CurrentLattice);
		Tap(play.nextLevelUI);
		Wait(4);
		// Going from one tutorial to the next shows no interstitial.
		Assert.DoesNotContain("showing interstitial", Output);
		Assert.Equal(1, NavigationManager.currentLatticeIndex);
		Assert.Equal(NavigationManager.ScreenType.Tutorial, Current.screenType);
	}

	[Fact]
	public void FromAFreshStartEachTryItOpensWithItsPickersUsableAndTheFirstWaveIsWon()
	{
		OpenWave(OpenSet(Launch(), 0), 0);
		OpenLattice(0);
		// The tutorials at a plain pace, well past 64 s of game time: each old lattice is destroyed 0.25 s after
		// the next one opens, and the new pickers come back after a wait of 0.25 s, in that order.
		for (int i = 0; i < 3; i++)
		{
			LatticeInstance demo = (LatticeInstance)Current;
			Wait(16);
			Tap(demo.nextLevelUI);
			Wait(3);
			LatticeInstance play = (LatticeInstance)Current;
			ColorScheme colors = NavigationManager.CurrentLattice.colorScheme;
			foreach (int key in new[] { 2, 3, 4, 1 })
			{
				Type("key Alpha" + key);
				// Key N selects colour N - 1 of the current lattice's scheme.
				Assert.Equal(colors.colors[key - 1], ConsoleController.Instance.SelectedColor);
			}
			Solve(play, NavigationManager.CurrentLattice);
			Assert.True(NavigationManager.CurrentLattice.status >= LatticeStatus.Completed);
			Tap(play.nextLevelUI);
			Wait(4);
		}
		// Proves the loop ran past 64 s of game time, so the destroy-then-restore order was
		// exercised repeatedly.
		Assert.True(Time.time > 64);
		Solve((LatticeInstance)Current, NavigationManager.CurrentLattice);
		// The fourth lattice is solved straight away, and with it the first wave is complete.
		Assert.True(NavigationManager.CurrentWave.AllCompleted);
	}

	[Fact]
	public void AWrongSquareWarnsAndItsDialogShowsTheFirstTwoTimesOnly()
	{
		LatticeInstance demo = OpenTutorial(0);
		Wait(16);
		Tap(demo.nextLevelUI);
		Wait(3);
		LatticeInstance play = (LatticeInstance)Current;

		// Column 0 in colour 1, then row 0 in colour 1 over it: square (0, 0) wants colour 0.
		Lay(play, 0, 1);
		Lay(play, 2, 1);
		// The square that two ribbons cross is the one laid wrong.
		ColorSquare wrong = play.instantiatedColorSquares.Find(s => s.ribbonCount == 2);
		Assert.NotNull(wrong.instantiatedWarning);
		// The dialog shows after a delay; the warning shows at once.
		Wait(1.5f);
		TutorialWarning dialog = Assert.IsType<TutorialWarning>(Object.FindObjectOfType(typeof(TutorialWarning)));
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialDialog"));
		Tap(dialog.dismissButton);
		Wait(1);
		Assert.Null(Object.FindObjectOfType(typeof(TutorialWarning)));

		// Cleared, the warning goes; a second time the dialog shows again, a third time not.
		Tap(play.allColorStrips[2].undoLineButton);
		Wait(1.5f);
		Assert.True(wrong.instantiatedWarning == null);
		for (int time = 2; time <= 3; time++)
		{
			Lay(play, 2, 1);
			Wait(1.5f);
			Assert.NotNull(wrong.instantiatedWarning);
			TutorialWarning shown = Object.FindObjectOfType(typeof(TutorialWarning)) as TutorialWarning;
			// The dialog shows the first two times only, and the count stays at 2.
			Assert.Equal(time == 2, shown != null);
			if (shown != null) { Tap(shown.dismissButton); Wait(1); }
			Tap(play.allColorStrips[2].undoLineButton);
			Wait(1.5f);
		}
		Assert.Equal(2, PlayerPrefs.GetInt("TutorialDialog"));
	}
}

using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Cloud save and achievements.</summary>
public class CloudTest : Play
{
	// Dawn's tutorial wave done; the second wave's first lattice solved.
	static void WinALattice(TitleScreen title)
	{
		foreach (Lattice l in SetManager.Instance.sets[0].waves[0].lattices) l.status = LatticeStatus.Completed;
		OpenWave(OpenSet(title, 0), 1);
		LatticeInstance lattice = OpenLattice(0);
		Solve(lattice, NavigationManager.CurrentLattice);
		Wait(0.5f);
	}

	string Cloud
	{
		get
		{
			// A run can log several saves; only the last line is the current state of slot 0, and
			// null means none was logged.
			MatchCollection states = Regex.Matches(Output, "cloud state 0 = (.*)");
			return states.Count == 0 ? null : states[states.Count - 1].Groups[1].Value;
		}
	}

	[Fact]
	public void AWinUnlocksItsAchievementsAndSavesProgressToTheCloud()
	{
		TitleScreen title = Launch();
		Assert.True(PlayGameServices.isSignedIn());
		// Before any win, every set is saved with all its lattices at zero.
		Assert.Equal("Dawn=00000000000000000000000000&Tide=00000000000000000000000000&Ember=00000000000000000000000000&Frost=00000000000000000000000000", Cloud);
		WinALattice(title);
		Assert.Equal(new[] { "strata.tutorial_complete", "strata.2x2_complete", "strata.2x2_perfect", "strata.first_perfect" }, PlayGameServices.unlockedAchievements);
		// Only the prefix is checked: the tutorial wave's four lattices marked completed, then the
		// lattice just solved, then the next one.
		Assert.StartsWith("Dawn=222231000", Cloud);
	}

	[Fact]
	public void AchievementsEarnedSignedOutAreQueuedAcrossALaunchAndReportedOnSignIn()
	{
		PlayerPrefs.SetInt("checkConnectionAttempts", 2);  // No more signing in by itself.
		WinALattice(Launch());
		// Signed out, nothing reaches the service; the unlock waits in PlayerPrefs and outlives
		// the next Launch.
		Assert.Empty(PlayGameServices.unlockedAchievements);
		Assert.Contains("tutorial.complete", PlayerPrefs.GetString("Queued Achievements"));

		TitleScreen title = Launch();
		Assert.False(PlayGameServices.isSignedIn());
		Tap(title.titleOptionsController.achievementButton);
		Wait(1);
		// The tap signs in, and reporting is spread over time: one achievement within a second,
		// all four only by twenty.
		Assert.Single(PlayGameServices.unlockedAchievements);
		Wait(20);
		Assert.Equal(4, PlayGameServices.unlockedAchievements.Count);
		// Reported entries leave the queue.
		Assert.DoesNotContain("complete", PlayerPrefs.GetString("Queued Achievements"));

		AchievementManager.ReportAchievement("no.such.achievement");
		Assert.Contains("Could not find an equivalent Google ID for achievement no.such.achievement", Output);
		Assert.Equal(4, PlayGameServices.unlockedAchievements.Count);
	}

	[Fact]
	public void CloudProgressMergesByTheHigherStatusAndAResumeRefreshesTheSetScreen()
	{
		TitleScreen title = Launch();
		SetInstance dawn = OpenSet(title, 0);
		Wait(1);
		PlayerPrefs.SetInt("Dawn.1.2", 3);
		Assert.Equal(ColorSquare.PopInState.Outline, dawn.colorSquares[1].popInState);
		// In the cloud: Dawn's first wave completed (its second lattice only unlocked) and one lattice more, as a
		// later version may have, a set only the cloud has, and Tide with fewer lattices.
		PlayGameServices.setStateData("Dawn=212200000000000000000000003&Tide=1&Extra=3", 0);
		// Going to the background loads nothing; coming back does.
		Type("pause");
		Wait(1);
		Assert.Equal(0, PlayerPrefs.GetInt("Tide.1.1"));
		Type("resume");
		Wait(2);
		Assert.Equal(3, PlayerPrefs.GetInt("Dawn.1.2"));
		Assert.Equal(2, PlayerPrefs.GetInt("Dawn.1.1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Tide.1.1"));
		// Sets whose counts differ are merged too, a lattice one side lacks as locked: nothing of either side is lost.
		Assert.Contains("Lattice count does not match in set Tide", Output);
		// Dawn.1.2 keeps the local 3 over the cloud's 1, and Dawn.1.1 takes the cloud's 2. Tide is
		// padded with zeros to its local count, and Extra, which only the cloud has, is kept at
		// the end.
		Assert.Equal("Dawn=232200000000000000000000003&Tide=10000000000000000000000000&Ember=00000000000000000000000000&Frost=00000000000000000000000000&Extra=3", Cloud);
		Assert.Equal(ColorSquare.PopInState.SolidFaded, dawn.colorSquares[1].popInState);
	}
}

using System.Text.RegularExpressions;
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Job 7: cloud save and achievements.</summary>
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
			MatchCollection states = Regex.Matches(Output, "cloud state 0 = (.*)");
			return states.Count == 0 ? null : states[states.Count - 1].Groups[1].Value;
		}
	}

	[Fact]
	public void AWinUnlocksItsAchievementsAndSavesProgressToTheCloud()
	{
		TitleScreen title = Launch();
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal("Dawn=00000000000000000000000000&Tide=00000000000000000000000000&Ember=00000000000000000000000000&Frost=00000000000000000000000000", Cloud);
		WinALattice(title);
		Assert.Equal(new[] { "strata.tutorial_complete", "strata.2x2_complete", "strata.2x2_perfect", "strata.first_perfect" }, PlayGameServices.unlockedAchievements);
		Assert.StartsWith("Dawn=222231000", Cloud);
	}

	[Fact]
	public void AchievementsEarnedSignedOutAreQueuedAcrossALaunchAndReportedOnSignIn()
	{
		PlayerPrefs.SetInt("checkConnectionAttempts", 2);  // No more signing in by itself.
		WinALattice(Launch());
		Assert.Empty(PlayGameServices.unlockedAchievements);
		Assert.Contains("tutorial.complete", PlayerPrefs.GetString("Queued Achievements"));

		TitleScreen title = Launch();
		Assert.False(PlayGameServices.isSignedIn());
		Tap(title.titleOptionsController.achievementButton);
		Wait(1);
		Assert.Single(PlayGameServices.unlockedAchievements);
		Wait(20);
		Assert.Equal(4, PlayGameServices.unlockedAchievements.Count);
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
		// In the cloud: Dawn's first wave completed (its second lattice only unlocked), a set only the cloud has,
		// and Tide with a different count of lattices.
		PlayGameServices.setStateData("Dawn=21220000000000000000000000&Tide=1&Extra=3", 0);
		Type("pause", "resume");
		Wait(2);
		Assert.Equal(3, PlayerPrefs.GetInt("Dawn.1.2"));
		Assert.Equal(2, PlayerPrefs.GetInt("Dawn.1.1"));
		Assert.Equal(0, PlayerPrefs.GetInt("Tide.1.1"));
		// The merge (on the pause) keeps the set only the cloud has and skips Tide, whose count differs; the next
		// merge (on the resume) adds Tide back from what is kept here.
		Assert.Contains("Lattice count does not match in set Tide", Output);
		Assert.Contains("cloud state 0 = Dawn=23220000000000000000000000&Ember=00000000000000000000000000&Frost=00000000000000000000000000&Extra=3\n", Output.Replace("\r", ""));
		Assert.Equal("Dawn=23220000000000000000000000&Tide=00000000000000000000000000&Ember=00000000000000000000000000&Frost=00000000000000000000000000&Extra=3", Cloud);
		Assert.Equal(ColorSquare.PopInState.SolidFaded, dawn.colorSquares[1].popInState);
	}
}

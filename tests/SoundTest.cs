/*
 * Drives the game's sound through real scenes and checks it by searching the Output log for
 * "AudioSource:" lines. Each clip name starts with the current scheme's name, title or dawn, so
 * the tests can tell which set's scheme played. Sounds are StrataSound objects found by clip name,
 * watched for volume over game time and destroyed when done. The static allowSquareBloops flag and
 * each SoundScheme's note position persist between calls.
 */
using System;
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>Sound.</summary>
public class SoundTest : Play
{
	[Fact]
	public void TheCurrentSetsSchemePlaysItsNotesAndStings()
	{
		TitleScreen title = Launch();
		Assert.Contains("AudioSource: title-theme at volume 1", Output);
		Assert.Contains("AudioSource: title-note-", Output);
		// Completing every lattice of wave 0 is what lets OpenWave open wave 1.
		foreach (Lattice l in SetManager.Instance.sets[0].waves[0].lattices) l.status = LatticeStatus.Completed;
		OpenWave(OpenSet(title, 0), 1);
		Assert.Contains("AudioSource: dawn-wave-", Output);
		LatticeInstance lattice = OpenLattice(0);
		Assert.Contains("AudioSource: dawn-transition-", Output);
		Assert.DoesNotContain("AudioSource: dawn-muted-", Output);

		// Only output logged after this offset is searched, so notes played before the lay don't
		// count.
		int before = Output.Length;
		Lay(lattice, 0, 0);
		Assert.Contains("AudioSource: dawn-note-", Output.Substring(before));
		Tap(lattice.allColorStrips[0].undoLineButton);
		Wait(0.6f);
		Assert.Contains("AudioSource: dawn-muted-", Output);

		Solve(lattice, NavigationManager.CurrentLattice);
		Assert.Contains("AudioSource: dawn-good-", Output);
		Assert.Contains("AudioSource: dawn-win-", Output);
		Assert.DoesNotContain("AudioSource: dawn-perfect-1", Output);
	}

	[Fact]
	public void NotesCycleThroughTheSchemeAndBloopsPlayOnlyWhenAllowed()
	{
		Scenes.Game();
		SoundScheme dawn = SetManager.Instance.sets[0].soundScheme;
		// GetNextLineNote returns lineNotes in order and then wraps back to index 0.
		for (int i = 0; i < dawn.lineNotes.Length; i++) Assert.Same(dawn.lineNotes[i], dawn.GetNextLineNote());
		Assert.Same(dawn.lineNotes[0], dawn.GetNextLineNote());
		Assert.Same(dawn.mutedNotes[1], dawn.GetNextMutedNote());

		Type("wait 0.1");
		int before = Output.Length;
		// The static flag gates both the good and the bad bloop.
		StrataSoundManager.allowSquareBloops = false;
		StrataSoundManager.Instance.PlayGoodBloop();
		StrataSoundManager.Instance.PlayBadBloop();
		Assert.DoesNotContain("AudioSource:", Output.Substring(before));
		StrataSoundManager.allowSquareBloops = true;
		StrataSoundManager.Instance.PlayGoodBloop();
		StrataSoundManager.Instance.PlayBadBloop();
		Assert.Contains("AudioSource: title-good-1", Output.Substring(before));
		Assert.Contains("AudioSource: title-bad-", Output.Substring(before));
	}

	static StrataSound Playing(string clip)
	{
		// Returns the first StrataSound whose clip has this name, or null if none is playing.
		return (StrataSound)Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(StrataSound)), s => ((StrataSound)s).audio.clip.name == clip);
	}

	[Fact]
	public void ASoundFollowsItsFalloffFadesWhenAskedAndIsRemovedWhenDone()
	{
		Scenes.Game();
		Type("wait 0.1");
		StrataSoundManager.Instance.PlayLineSound();  // A 1.5 s note at 0.8, falling off to nothing over 1.5 s.
		StrataSound note = Playing("title-note-1");
		Wait(0.75f);
		// Halfway through the falloff, the volume is about 0.8 × 0.5 = 0.4.
		Assert.InRange(note.audio.volume, 0.35f, 0.45f);
		Assert.True(note.IsPlaying());
		Wait(1f);
		// Unity's overloaded == treats a destroyed object as null, so this checks that the sound
		// was removed.
		Assert.True(note == null);

		StrataSoundManager.Instance.PlayWinSting();  // 3 s at full volume.
		// The win sting can pick either of the two clips.
		StrataSound sting = Playing("title-win-1") ?? Playing("title-win-2");
		Wait(0.5f);
		Assert.Equal(1f, sting.audio.volume);
		StrataSoundManager.Instance.FadeOutAllSounds(0.5f);
		Wait(0.25f);
		// A quarter second into the 0.5 s fade, 1 has dropped to about 0.5.
		Assert.InRange(sting.audio.volume, 0.4f, 0.6f);
		Wait(0.5f);
		Assert.True(sting == null);
	}
}

/*
 * Holds the audio clips for each game event and picks one per request. Line and muted notes cycle
 * in order, good bloops cycle on their own counter, and the other groups are picked at random
 * unless a specific index is given.
 */
using UnityEngine;

/// <summary>
/// Definies the sounds to use for certain events.
/// </summary>
public class SoundScheme : ScriptableObject
{
	public AudioCrumb[] lineNotes;
	public AudioCrumb[] mutedNotes;
	public AudioCrumb[] goodBloops;
	public AudioCrumb[] badBloops;
	public AudioCrumb[] transitionStings;
	public AudioCrumb[] waveAppearStings;
	public AudioCrumb[] winStings;
	public AudioCrumb perfect;

	private int lastNoteIndex = -1;
	private int lastGoodBloopIndex = -1;

	public AudioCrumb GetNextLineNote()
	{
		// This counter is shared with GetNextMutedNote, so alternating calls advance one counter
		// across both arrays; with 3 line notes, successive calls return indices 0, 1, 2, 0.
		lastNoteIndex++;
		if(lastNoteIndex >= lineNotes.Length)
			lastNoteIndex = 0;

		return lineNotes[lastNoteIndex];
	}

	public AudioCrumb GetNextMutedNote()
	{
		lastNoteIndex++;
		// The wrap is tested against whichever array is read, so the returned index is always in
		// range for that array.
		if(lastNoteIndex >= mutedNotes.Length)
			lastNoteIndex = 0;
		
		return mutedNotes[lastNoteIndex];
	}

	public AudioCrumb GetGoodBloop(int i = -1)
	{
		// An explicit index bypasses the cycle and leaves lastGoodBloopIndex unchanged.
		if(i != -1)
			return goodBloops[i];

		lastGoodBloopIndex++;
		if(lastGoodBloopIndex >= goodBloops.Length)
			lastGoodBloopIndex = 0;
		
		return goodBloops[lastGoodBloopIndex];
	}


	public AudioCrumb GetBadBloop(int i = -1)
	{
		if(i == -1)
			return badBloops[Random.Range(0, badBloops.Length)];
		
		return badBloops[i];
	}

	public AudioCrumb GetTransitionSting(int i = -1)
	{
		if(i == -1)
			return transitionStings[Random.Range(0, transitionStings.Length)];
		
		return transitionStings[i];
	}

	public AudioCrumb GetWaveAppearSting(int i = -1)
	{
		if(i == -1)
			return waveAppearStings[Random.Range(0, waveAppearStings.Length)];

		return waveAppearStings[i];
	}

	public AudioCrumb GetWinSting(int i = -1)
	{
		if(i == -1)
			return winStings[Random.Range(0, winStings.Length)];

		return winStings[i];
	}

	public void Reset()
	{
		// Only the note cycle restarts; the good bloop counter keeps its position.
		lastNoteIndex = -1;
	}
}

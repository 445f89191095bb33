/*
 * Keeps one static snapshot of which lattice strips show a hint color or hint text.
 * RecordHintState overwrites the snapshot, and RestoreHintState replays it onto a later screen.
 * ClearHintState drops it.
 */
using UnityEngine;
using System;

public class LatticeHintState {
	private bool[] colorHints;
	private bool[] numberHints;

	private static LatticeHintState hintState = null;

	public static void RecordHintState(LatticeInstance latInst) {
		hintState = new LatticeHintState();
		hintState.colorHints = new bool[latInst.allColorStrips.Count];
		hintState.numberHints = new bool[latInst.allColorStrips.Count];
		for (int i = 0; i < latInst.allColorStrips.Count; i++) {
			hintState.colorHints[i] = latInst.allColorStrips[i].IsShowingHintColor();
			hintState.numberHints[i] = latInst.allColorStrips[i].IsShowingHintText();
		}
	}

	public static void RestoreHintState(LatticeInstance latInst) {
		// Nothing is restored before any record, or when the strip count differs, as happens with
		// a lattice of another size.
		if (hintState == null || hintState.colorHints.Length != latInst.allColorStrips.Count) {
			return;
		}
		for (int i = 0; i < latInst.allColorStrips.Count; i++) {
			if (hintState.colorHints[i]) {
				// A delay of 0 shows the restored hints at once.
				latInst.allColorStrips[i].ShowHintColor(0);
			}
			if (hintState.numberHints[i]) {
				latInst.allColorStrips[i].ShowHintText(0);
			}
		}
	}

	public static void ClearHintState() {
		hintState = null;
	}
}

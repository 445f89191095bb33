using UnityEngine;
using Xunit;

/// <summary>The gamepad and the cheat gesture.</summary>
public class GamepadTest : Play
{
	// Points the stick, clicks on what the cursor picked, lets the stick go.
	static void Click(float x, float y)
	{
		// Invariant culture keeps the decimal point a dot under any culture a test sets. The
		// closing "axis 0 0" lets the stick go, so the next point starts from the centre.
		Type(string.Format(System.Globalization.CultureInfo.InvariantCulture, "axis {0} {1}", x, y), "button Click", "axis 0 0");
		Wait(3);
	}

	[Fact]
	public void TheStickPicksControlsClickTriggersThemAndTheBumpersCycleColors()
	{
		Launch();
		// Completing the first wave opens the second, which the second click needs.
		foreach (Lattice l in SetManager.Instance.sets[0].waves[0].lattices) l.status = LatticeStatus.Completed;
		Click(-0.7f, 0.5f);  // The title's line, left and low.
		Assert.IsType<SetInstance>(Current);
		Click(-0.17f, -0.45f);  // The second wave's square.
		Assert.IsType<WaveInstance>(Current);
		Click(-0.2f, -0.2f);  // Its first lattice, at the top left.
		LatticeInstance lattice = Assert.IsType<LatticeInstance>(Current);
		ColorScheme colors = NavigationManager.CurrentLattice.colorScheme;
		Assert.Equal(colors.colors[0], ConsoleController.Instance.SelectedColor);

		// The picker let go shrinks back along the way; it doesn't jump.
		Object picked = System.Array.Find(Object.FindObjectsOfType(typeof(ColorPickerLineMesh)), p => ((ColorPickerLineMesh)p).color == colors.colors[0]);
		ColorPickerLineMesh picker = (ColorPickerLineMesh)picked;
		Type("button Right Bumper", "wait 0.1");
		// A tenth of a second after the next press, the picker that was let go still reaches past
		// its unselected length. It is shrinking, not reset.
		Assert.True(picker.GetComponent<MeshFilter>().mesh.vertices[2].y > picker.unselectedLength);
		Type("button Right Bumper");
		// Two right presses from colour 0 land on colour 2. One left press goes back to colour 1.
		Assert.Equal(colors.colors[2], ConsoleController.Instance.SelectedColor);
		Type("button Left Bumper");
		Assert.Equal(colors.colors[1], ConsoleController.Instance.SelectedColor);

		// Pushed down on a lattice, the stick picks along the stripes' buttons: left, the top row's.
		Type("axis -1 1", "button Click", "axis 0 0");
		Wait(1);
		LineController row = lattice.allColorStrips[3];
		// The stick up and left picks stripe 3, the top row's. Only that stripe is laid.
		Assert.Equal(new[] { row }, lattice.activeColorStrips.ToArray());
		// It is laid in colour 1, which the bumpers left selected.
		Assert.Equal(colors.colors[1], row.line.color);
		Type("axis -1 1", "button Click", "axis 0 0");
		Wait(1);
		// Clicking the same stripe again takes it back, and that counts as one undo.
		Assert.Empty(lattice.activeColorStrips);
		Assert.Equal(1, lattice.NumberOfUndos);
	}

	[Fact]
	public void BumpersWrapAroundTheColors()
	{
		Launch();
		// Type asserts that each line runs, so a bumper with no lattice open must not fail.
		Type("button Left Bumper");  // No lattice: nothing to cycle.
		LatticeInstance lattice = OpenLattice0();
		ColorScheme colors = NavigationManager.CurrentLattice.colorScheme;
		Type("button Left Bumper");
		// Left from the first colour wraps to the last. Right from the last wraps to the first.
		Assert.Equal(colors.colors[colors.colors.Length - 1], ConsoleController.Instance.SelectedColor);
		Type("button Right Bumper");
		Assert.Equal(colors.colors[0], ConsoleController.Instance.SelectedColor);
	}

	static LatticeInstance OpenLattice0()
	{
		OpenWave(OpenSet((TitleScreen)Current, 0), 0);
		LatticeInstance demo = OpenLattice(0);
		// Sixteen seconds let the tutorial's script run out before its preview is tapped.
		Wait(16);
		Tap(demo.nextLevelUI);
		Wait(3);
		return (LatticeInstance)Current;
	}

	static void Stroke(int dx, int dy)
	{
		// The stroke goes down at the centre, moves 50 px and lifts at 100 px. For example,
		// Stroke(1, 0) is down 512 384, move 562 384, up 612 384.
		Type("down 512 384", string.Format("move {0} {1}", 512 + 50 * dx, 384 + 50 * dy), string.Format("up {0} {1}", 512 + 100 * dx, 384 + 100 * dy));
	}

	[Fact]
	public void TheCheatGestureUnlocksEverythingAndAWrongStrokeStartsOver()
	{
		Launch();
		Lattice last = SetManager.Instance.sets[3].waves[3].lattices[8];
		// The wrong fourth stroke starts the sequence over, so the five strokes after it do not
		// complete it.
		Stroke(0, 1); Stroke(0, 1); Stroke(0, -1); Stroke(1, 0);  // Wrong: a right stroke where a down one is due.
		Stroke(0, -1); Stroke(-1, 0); Stroke(1, 0); Stroke(-1, 0); Stroke(1, 0);
		Assert.False(CheatInput.cheatModeActive);
		Assert.Equal(LatticeStatus.Locked, last.status);

		// The whole gesture is eight strokes: up, up, down, down, left, right, left, right.
		Stroke(0, 1); Stroke(0, 1); Stroke(0, -1); Stroke(0, -1); Stroke(-1, 0); Stroke(1, 0); Stroke(-1, 0); Stroke(1, 0);
		Assert.True(CheatInput.cheatModeActive);
		Assert.Contains("Cheat mode activated!", Output);
		Assert.Equal(LatticeStatus.Completed, last.status);
		Assert.All(SetManager.Instance.sets[2].GetWavesStatus(), s => Assert.Equal(WaveStatus.Unlocked, s));
	}
}

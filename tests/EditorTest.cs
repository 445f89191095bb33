/*
 * Exercises the level-editor scene: Scenes.Editor loads it, Wait advances time, Tap and Type feed
 * input, and each assertion reads LevelEditorManager.Instance. The tests cover stepping through
 * lattices by the arrow buttons and OpenWaveAtLattice, laying random colours from the on-screen
 * button and reading them back through ReportColors, and recolouring squares with
 * UpdateColorSquares.
 */
using StrataHost;
using UnityEngine;
using Xunit;

/// <summary>The level-editor scene.</summary>
public class EditorTest : Play
{
	static LevelEditorManager Editor { get { return LevelEditorManager.Instance; } }

	/// <summary>
	/// Reaches the arrow button through the path "Arrows/" plus the child's name.
	/// </summary>
	static Button Arrow(string name) { return GameObject.Find("Arrows/" + name).GetComponent<Button>(); }

	[Fact]
	public void TheEditorOpensLatticesLaysRandomColorsAndReportsThem()
	{
		Scenes.Editor();
		Wait(1.5f);
		Assert.True(Application.isEditor);
		Assert.Equal("Dawn.1.1", Editor.CurrentLattice.key);
		Assert.Equal(new[] { -1, -1, -1, -1 }, Editor.ReportColors());

		Tap(Arrow("Next Arrow"));
		Wait(1.5f);
		Assert.Equal("Dawn.1.2", Editor.CurrentLattice.key);
		LatticeInstance opened = Editor.currentLatticeInstance;
		Tap(opened.instantiatedNavButtons.buttons[1].GetComponent<Button>());
		Wait(1.5f);
		Assert.Equal("Dawn.1.2", Editor.CurrentLattice.key);
		// Unity's object == is true once an instance has been destroyed. So the tap replaced the
		// opened instance with a new one, even though the key stayed Dawn.1.2.
		Assert.True(opened == null);

		// The OnGUI button at the top right: x 914-1014, y 10-110 from the top.
		Type("down 960 700", "up 960 700");
		Wait(2);
		LatticeInstance lattice = Editor.currentLatticeInstance;
		Assert.Equal(4, lattice.activeColorStrips.Count);
		int size = Editor.CurrentLattice.size;
		int[] expected = new int[size * size];
		for (int row = 0; row < size; row++)
			for (int column = 0; column < size; column++)
			{
				// A square at (row, column) is crossed by column strip allColorStrips[column] and
				// row strip allColorStrips[size + row]. The one activated later has the higher
				// index in activeColorStrips and is counted as on top. For example, with size 2,
				// square index 2 (row 1, column 0) compares strips 0 and 3.
				LineController top = lattice.activeColorStrips.IndexOf(lattice.allColorStrips[column]) > lattice.activeColorStrips.IndexOf(lattice.allColorStrips[size + row])
					? lattice.allColorStrips[column] : lattice.allColorStrips[size + row];
				// The square expects the scheme index of the top strip's line colour, stored row
				// by row.
				expected[column + row * size] = Editor.CurrentLattice.colorScheme.GetColorSchemeIndex(top.line.color);
			}
		Assert.Equal(expected, Editor.ReportColors());

		// The next lattice's squares start bare: the touch is read in Update, so the old stripes are gone by the
		// next physics step.
		Tap(Arrow("Next Arrow"));
		Wait(1.5f);
		Assert.All(Editor.currentLatticeInstance.instantiatedColorSquares, square => Assert.Equal(0, square.ribbonCount));
	}

	[Fact]
	public void NextAndPreviousStayWithinTheWaves()
	{
		Scenes.Editor();
		Wait(1);
		// Previous on the very first lattice keeps Dawn.1.1.
		Tap(Arrow("Previous Arrow"));
		Wait(1);
		Assert.Equal("Dawn.1.1", Editor.CurrentLattice.key);
		// Indices are zero-based: wave 0, lattice 3 is Dawn.1.4. Next then crosses into the next
		// wave, and Previous comes back.
		Editor.OpenWaveAtLattice(0, 3);
		Tap(Arrow("Next Arrow"));
		Wait(1);
		Assert.Equal("Dawn.2.1", Editor.CurrentLattice.key);
		Tap(Arrow("Previous Arrow"));
		Wait(1);
		Assert.Equal("Dawn.1.4", Editor.CurrentLattice.key);
		// Out-of-range indices land on the last set's last lattice.
		Editor.OpenWaveAtLattice(99, 99);
		Assert.Equal("Frost.4.9", Editor.CurrentLattice.key);
		// Remembers the output length, so the warning is searched only in what the tap printed.
		int before = Output.Length;
		Tap(Arrow("Next Arrow"));
		Wait(1);
		Assert.Contains("Warning: You are out of Lattices or Levels!", Output.Substring(before));
		// Past the end, Next opens the first lattice of the current wave.
		Assert.Equal("Frost.4.1", Editor.CurrentLattice.key);
	}

	[Fact]
	public void UpdateColorSquaresRecolorsTheSquaresFromTheLattice()
	{
		Scenes.Editor();
		Wait(1);
		Lattice data = Editor.CurrentLattice;
		Editor.UpdateColorSquares();
		for (int i = 0; i < data.lattice.Length; i++)
		{
			ColorSquare square = Editor.currentLatticeInstance.instantiatedColorSquares[i];
			// The material colour is the scheme colour with 0.5 taken from its alpha; for example,
			// alpha 1 becomes 0.5. colorToMatch keeps the full colour.
			Assert.Equal(data.colorScheme.colors[data.lattice[i]] - new Color(0, 0, 0, 0.5f), square.renderer.material.color);
			Assert.Equal(data.colorScheme.colors[data.lattice[i]], square.colorToMatch);
		}

		// A 3x3 lattice made 2x2: the lattice is opened again with its four squares.
		Editor.OpenWaveAtLattice(2, 0);
		Wait(1);
		// Copies the first lattice's row actions into this one, so it is rebuilt with that
		// lattice's size.
		Editor.CurrentLattice.rowActions = data.rowActions;
		Editor.CurrentLattice.InflateFromRowActions(data.rowActions);
		Editor.UpdateColorSquares();
		Assert.Equal(4, Editor.currentLatticeInstance.instantiatedColorSquares.Count);
	}
}

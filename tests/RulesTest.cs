/*
 * Checks game rules without loading a scene, using lattices built from flat lists of stripe and
 * colour pairs. It covers how stripes fill cells, how lattice, wave and set statuses are read from
 * PlayerPrefs keys, and how colours are matched in a scheme. The tests share the PlayerPrefs store
 * and the static CheatInput.cheatModeActive flag.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's rules that need no scene: lattices, statuses, colour schemes.</summary>
public class RulesTest : Play
{
	/// <summary>
	/// Reads rowActions as (rowIndex, colorIndex) pairs; integer division drops a trailing odd
	/// value. For example, (0, 1, 2, 0) gives two actions: stripe 0 in colour 1, then stripe 2 in
	/// colour 0.
	/// </summary>
	static Lattice Lattice(string key, params int[] rowActions)
	{
		Lattice lattice = ScriptableObject.CreateInstance<Lattice>();
		lattice.key = key;
		RowAction[] actions = new RowAction[rowActions.Length / 2];
		for (int i = 0; i < actions.Length; i++) actions[i] = new RowAction { rowIndex = rowActions[2 * i], colorIndex = rowActions[2 * i + 1] };
		lattice.InflateFromRowActions(actions);
		return lattice;
	}

	[Fact]
	public void InflateFromRowActionsLaysColumnsAndRowsWithTheLaterOnTop()
	{
		// 2x2: stripes 0 and 1 are the columns, 2 and 3 the rows; a cell's index is column + row * size.
		Lattice lattice = Lattice("a", 0, 1, 2, 0, 1, 3, 3, 2);
		Assert.Equal(2, lattice.size);
		// Traced for "a": cell 0 takes row 0's colour 0 over column 0's colour 1. Cell 1 takes
		// column 1's colour 3, laid after row 0. Cells 2 and 3 take row 1's colour 2, laid last.
		Assert.Equal(new[] { 0, 3, 2, 2 }, lattice.lattice);
		// The same stripes, columns laid last: they show on top.
		Assert.Equal(new[] { 1, 3, 1, 3 }, Lattice("b", 2, 0, 3, 2, 0, 1, 1, 3).lattice);
	}

	[Fact]
	public void StatusIsReadFromPlayerPrefsAndCheatModeCompletesEverything()
	{
		Lattice lattice = Lattice("Test.1.1", 0, 0, 1, 0);
		Assert.Equal(LatticeStatus.Locked, lattice.status);
		PlayerPrefs.SetInt("Test.1.1", 3);
		Assert.Equal(LatticeStatus.Perfected, lattice.status);
		PlayerPrefs.SetInt("Test.1.1", 7);
		// A stored value outside the known statuses, such as 7, reads as Locked.
		Assert.Equal(LatticeStatus.Locked, lattice.status);
		lattice.status = LatticeStatus.Unlocked;
		// Setting the status writes its number back under the lattice key.
		Assert.Equal(1, PlayerPrefs.GetInt("Test.1.1"));
		// The flag is static, so it overrides the stored status of every lattice.
		CheatInput.cheatModeActive = true;
		Assert.Equal(LatticeStatus.Completed, lattice.status);
	}

	[Fact]
	public void AWaveAfterAnIncompleteOneIsLockedAndAnUnboughtSetIsPurchasable()
	{
		Set set = ScriptableObject.CreateInstance<Set>();
		set.setName = "Test";
		set.waves = new[] {
			new Wave { size = 1, lattices = new[] { Lattice("w1", 0, 0, 1, 0) } },
			new Wave { size = 1, lattices = new[] { Lattice("w2", 0, 0, 1, 0) } },
			new Wave { size = 1, lattices = new[] { Lattice("w3", 0, 0, 1, 0) } } };
		Assert.Equal(new[] { WaveStatus.Unlocked, WaveStatus.Locked, WaveStatus.Locked }, set.GetWavesStatus());
		PlayerPrefs.SetInt("w1", 3);
		PlayerPrefs.SetInt("w2", 2);
		// w3 unlocks only because w2 before it has reached Completed.
		Assert.Equal(new[] { WaveStatus.Perfected, WaveStatus.Completed, WaveStatus.Unlocked }, set.GetWavesStatus());
		Assert.Equal(SetStatus.Unlocked, set.GetSetStatus());
		PlayerPrefs.SetInt("w3", 3);
		Assert.Equal(SetStatus.Completed, set.GetSetStatus());

		// A purchasable set locks all its waves until the key setName + "Purchased" is set; here
		// that key is "TestPurchased".
		set.defaultStatus = SetStatus.Purchasable;
		Assert.Equal(SetStatus.Purchasable, set.GetSetStatus());
		Assert.Equal(new[] { WaveStatus.Locked, WaveStatus.Locked, WaveStatus.Locked }, set.GetWavesStatus());
		PlayerPrefs.SetInt("TestPurchased", 1);
		Assert.Equal(SetStatus.Completed, set.GetSetStatus());
	}

	[Fact]
	public void ColorSchemeIndexIgnoresAlpha()
	{
		ColorScheme scheme = ScriptableObject.CreateInstance<ColorScheme>();
		scheme.colors = new[] { new Color(1, 0, 0), new Color(0, 0.5f, 1) };
		// The alpha of 0.25 is ignored, so the colour matches index 1. A blue of 0.9 against 1
		// matches nothing and returns -1.
		Assert.Equal(1, scheme.GetColorSchemeIndex(new Color(0, 0.5f, 1, 0.25f)));
		Assert.Equal(-1, scheme.GetColorSchemeIndex(new Color(0, 0.5f, 0.9f)));
	}
}

/*
 * Describes one puzzle grid as a flattened size-by-size array of color indices and keeps its
 * progress in PlayerPrefs under its key. Reads go through status, which cheat mode overrides, and
 * IsUnlocked combines status with the purchase check.
 */
using UnityEngine;

[System.Serializable]
public class Lattice : ScriptableObject
{
	public ColorScheme colorScheme;
	public int size = 2;  // Default
	public int[] lattice; //flattened
	public bool deployed;
	public RowAction[] rowActions;
	public Tutorial tutorial;
	public string key = string.Empty;
	public PurchaseKey purchaseKey;

	// Standard ctor
	public Lattice(){}

	// Construct a lattice using an array of RowActions.
	public Lattice(RowAction[] rowActionList)
	{
		rowActions = rowActionList;
		InflateFromRowActions(rowActionList);
	}

	public bool IsPurchased
	{
		get {
			// The purchase key decides only when hints are purchasable and a key is assigned; in
			// every other case the lattice counts as purchased.
			if(PlatformSettings.AreHintsPurchasable)
			{
				if(purchaseKey != null)
					return purchaseKey.IsPurchased;
				else
					return true;
			}

			// We're not purchasable...
			return true;
		}
	}

	public bool IsUnlocked 
	{
		get
		{
			if(!IsPurchased)
				return false;

			return status == LatticeStatus.Unlocked || status == LatticeStatus.Completed || status == LatticeStatus.Perfected;
		}
	}

	public LatticeStatus status
	{
		get {
			// With cheat mode on, every lattice reads as Completed, whatever is stored.
			if(CheatInput.cheatModeActive)
				return LatticeStatus.Completed;

			// A missing key, or any stored value other than 1 to 3, reads as Locked.
			int statusCode = PlayerPrefs.GetInt(key, 0);
			switch(statusCode)
			{
				case 0: return LatticeStatus.Locked;
				case 1: return LatticeStatus.Unlocked;
				case 2: return LatticeStatus.Completed;
				case 3: return LatticeStatus.Perfected;
				default: return LatticeStatus.Locked;
			}
		}
		set {
			// This writes the enum's underlying integer, and the getter recognizes only 0 to 3.
			PlayerPrefs.SetInt(key, (int)value);
		}
	}

	public void UpdateStatusWithInt(int i)
	{
		PlayerPrefs.SetInt(key, i);
	}

	public void InflateFromRowActions(RowAction[] rowActionList)
	{
		// Each grid line takes one action, so 2n actions give an n-by-n grid; an odd count drops
		// the remainder, so 5 actions give size 2.
		size = rowActionList.Length / 2;
		lattice = new int[size * size];
		foreach(RowAction action in rowActionList)
		{
			// An index below size writes cells index, index+size, index+2*size and so on. A larger
			// index writes the contiguous block that starts at (index - size) * size. With size 2,
			// rowIndex 1 fills cells 1 and 3, and rowIndex 3 fills cells 2 and 3. Later actions
			// overwrite cells set by earlier ones.
			if(action.rowIndex < size)
			{
				// Row.
				int startIndex = action.rowIndex;
				for(int i = 0; i < size; ++i)
					lattice[startIndex + (i * size)] = action.colorIndex;
			}
			else
			{
				// Col.
				int startIndex = action.rowIndex - size;  // So we don't exceed the right-side array.
				for(int i = 0; i < size; ++i)
					lattice[i + (startIndex * size)] = action.colorIndex;
			}
		}
	}
}

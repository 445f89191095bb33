/*
 * Summarizes the stored statuses of a wave's lattices into all-unlocked, all-completed,
 * all-perfect and all-purchased checks plus a per-status count, which Set uses. Every check reads
 * each lattice's status afresh, and an empty lattice array makes all four checks true.
 */
using UnityEngine;

[System.Serializable]
public class Wave
{
	// Public members
	public int size;
	public Lattice[] lattices;

	public bool AllUnlocked
	{
		get { 
			foreach(Lattice lattice in lattices)
				if(lattice.status == LatticeStatus.Locked)
					return false;

			return true;
		}
	}

	public bool AllCompleted
	{
		get { 
			// Completed and Perfected both count as done.
			foreach(Lattice lattice in lattices)
				if(lattice.status == LatticeStatus.Locked || lattice.status == LatticeStatus.Unlocked)
					return false;

			return true;
		}
	}


	public bool AllPerfect
	{
		get { 
			foreach(Lattice lattice in lattices)
				if(lattice.status != LatticeStatus.Perfected)
					return false;

			return true;
		}
	}

	public bool AllPurchased
	{
		get {
			foreach(Lattice lattice in lattices)
				if(!lattice.IsPurchased)
					return false;

			return true;
		}
	}

	public int GetLatticeCountByStatus(LatticeStatus status)
	{
		int count = 0;
		foreach(Lattice lattice in lattices)
			if(lattice.status == status)
				count++;

		return count;
	}
}

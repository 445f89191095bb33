/// <summary>
/// A lattice's progress.  Lattice.status keeps these numbers in PlayerPrefs under the lattice's key.
/// </summary>
public enum LatticeStatus
{
	Locked = 0,
	Unlocked = 1,
	Completed = 2,
	Perfected = 3
}

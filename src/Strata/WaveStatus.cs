/// <summary>
/// A wave's progress, as Set.GetWavesStatus works it out from its lattices.
/// </summary>
public enum WaveStatus
{
	Locked,
	Unlocked,
	Completed,
	Perfected
}

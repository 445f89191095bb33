/// <summary>
/// A set's progress.  A Purchasable set stays so until it is bought.
/// </summary>
public enum SetStatus
{
	Unlocked,
	Completed,
	Perfected,
	Purchasable
}

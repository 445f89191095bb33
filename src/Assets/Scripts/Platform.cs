/// <summary>
/// The store a build is made for.
/// </summary>
public enum Platform
{
	GooglePlay,
	iOS,
	MacAppStore,
	NOOK
}

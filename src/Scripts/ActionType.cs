/// <summary>
/// What a tutorial action does: lay a stripe, undo a stripe, or show its text.
/// </summary>
public enum ActionType
{
	CreateLine,
	UndoLine,
	ShowText
}

using UnityEngine;

[System.Serializable]
public class Tutorial : ScriptableObject
{
	[System.Serializable]
	public class TutorialAction
	{
		public int lineIndex;
		public int colorIndex;
		public string text;
		public ActionType actionType;
		public float delayToNextAction;
	}

	public TutorialAction[] tutorialActions;

	/// <summary>
	/// Helper function to get the LastText of the Tutorial.  Tutorials build from the level, so the text is just the last one.
	/// </summary>
	/// <returns>The last non-empty text.</returns>
	public string GetLastText()
	{
		// Later actions win. If no action has text, the result stays empty.
		string lastText = string.Empty;
		foreach(TutorialAction action in tutorialActions)
			if(action.text != string.Empty)
				lastText = action.text;

		return lastText;
	}
}

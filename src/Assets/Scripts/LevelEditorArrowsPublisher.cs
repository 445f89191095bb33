using UnityEngine;

public class LevelEditorArrowsPublisher : UghPublisher 
{	
	//these functions are called by the button subscribed to in the arrows.
	
	//a simple subscriber: sets values, calls other functions.
	public void NextArrowPressed()
	{
		// Arrow buttons call these by name. Both forward to the level editor manager.
		LevelEditorManager.Instance.GoToNextLattice ();
	}
	
	public void PreviousArrowPressed()
	{
       LevelEditorManager.Instance.GoToPreviousLattice();
	}
}

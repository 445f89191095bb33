using UnityEngine;

public class CheatInput : MonoBehaviour
{
	// An actual global cheat.
	public static bool cheatModeActive = false;

	private int cheatStep = 0;

	private void OnEnable()
	{
		TouchRecorder.OnTouchEnd += OnTouchEnd;
	}

	private void OnDisable()
	{
		TouchRecorder.OnTouchEnd -= OnTouchEnd;
	}
	
	private void OnTouchEnd(TouchRecorder.TouchRecord record)
	{
		// The delta runs from the first recorded sample to the last, so only the overall swipe
		// direction counts, not the path taken.
		Vector2 delta = record.touches[record.touches.Count - 1].position - record.touches[0].position;

		// 1st step up, 2nd step up, 3rd step down, 4th step down, 5th step left, 6th step right, 7th step left, 8th step right
		switch(cheatStep)
		{
			case 0:
			case 1:
			{
				// A swipe counts only if it moves at least 50 along its axis and less than 50
				// across it. Any other swipe restarts the sequence at step 0.
				if(Mathf.Abs(delta.x) < 50 && delta.y >= 50)
					cheatStep ++;
				else
					cheatStep = 0;
				break;
			}
			case 2:
			case 3:
			{
				if(Mathf.Abs(delta.x) < 50 && delta.y <= -50)
					cheatStep ++;
				else
					cheatStep = 0;
				break;
			}
			case 4:
			case 6:
			{
				if(Mathf.Abs(delta.y) < 50 && delta.x <= -50)
					cheatStep ++;
				else
					cheatStep = 0;
				break;
			}
			case 5:
			case 7:
			{
				if(Mathf.Abs(delta.y) < 50 && delta.x >= 50)
					cheatStep ++;
				else
					cheatStep = 0;
				break;
			}
		}

		// Once at 8, no case matches, so the count stays at 8.
		if(cheatStep == 8)
		{
			Debug.Log("Cheat mode activated!");
			cheatModeActive = true;
		}
	}
}

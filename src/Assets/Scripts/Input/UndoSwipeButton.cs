/*
 * Starts an undo on a line controller, either from a real touch or from a controller. A controller
 * press builds a tap with a Began and an Ended entry at the line's screen position, passes it to
 * UndoLine, and calls OnTouchEnd 0.1 s later. isTriggering blocks overlapping presses.
 */
using System.Collections;
using UnityEngine;

public class UndoSwipeButton : Control
{
  public LineController lineController;
  private bool isTriggering;

  public override void OnTouchBegin(TouchRecorder.TouchRecord touchRecord)
  {
    base.OnTouchBegin(touchRecord);
    lineController.UndoLine(touchRecord);
  }

  public override void TriggeredByController()
  {
    StartCoroutine(TriggeredByControllerCoroutine());
  }

  private IEnumerator TriggeredByControllerCoroutine()
  {
    if (isTriggering)
      yield break;

    isTriggering = true;

    // The simulated tap is placed on the line's own screen position.
    Vector3 fakeTouchPoint = Camera.main.WorldToScreenPoint(lineController.transform.position);

    TouchRecorder.TouchRecord touch = new TouchRecorder.TouchRecord(0);
    touch.fingerID = 0;

    TouchRecorder.TouchEntry entry = new TouchRecorder.TouchEntry();
    entry.position = new Vector2(fakeTouchPoint.x, fakeTouchPoint.y);
    entry.phase = TouchPhase.Began;
    touch.touches.Add(entry);

    TouchRecorder.TouchEntry entry2 = new TouchRecorder.TouchEntry();
    entry2.position = new Vector2(fakeTouchPoint.x, fakeTouchPoint.y);
    entry2.phase = TouchPhase.Ended;
    touch.touches.Add(entry2);

    // Unlike the touch path, which calls UndoLine only at touch start, this path ends the same
    // record through OnTouchEnd after the delay.
    lineController.UndoLine(touch);
    
    yield return new WaitForSeconds(0.1f);

    lineController.OnTouchEnd(touch);
    isTriggering = false;
  }
}

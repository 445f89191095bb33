using System.Collections;
using UnityEngine;

public class ScreenInstance : MonoBehaviour
{
  [HideInInspector]
  public NavigationManager.ScreenType screenType;

  /// <summary>
  /// This flag is static, so one Back in progress blocks BackButtonPushed on every screen. Nothing
  /// in this class clears it.
  /// </summary>
  public static bool backCoroutineRunning = false;

  public virtual void Initialize() { }
  public virtual void UnFocus(float delay) { }
  public virtual void ReFocus(float delay) { }
  public virtual void AnimateIn(float delay) { }
  public virtual void AnimateOut(float delay) { }

  // Back gets called by NavigationManager, but BackButtonPushed gets
  // called by the Back Button in the game world.
  public virtual void BackButtonPushed()
  {
    // Don't go back if we're panning OR in the middle of removing platforms.
    if (backCoroutineRunning || Camera.main.GetComponent<CameraMover>().isMoving || LineController.globalActiveLine != null)
      return;
      
    backCoroutineRunning = true;
    // The coroutine is started by name, which runs the subclass override of Back and lets it be
    // stopped by that name.
    StartCoroutine("Back");
  }

  public virtual IEnumerator Back() { yield return null; }
}

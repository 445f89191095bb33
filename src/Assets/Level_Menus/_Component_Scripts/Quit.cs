/*
 * A button that toggles one shared quit dialog: the first press instantiates it two units in front
 * of the main camera, and a press while it exists answers it with No. LateUpdate keeps the button
 * fixed near the top-left screen corner.
 */
using UnityEngine;

public class Quit : MonoBehaviour {
    public QuitDialog quitDialog;
    /// <summary>
    /// Static, so every Quit button shares one dialog reference.
    /// </summary>
    public static QuitDialog instantiatedQuitDialog = null;

    public void OpenQuitDialog()
    {
        if (instantiatedQuitDialog == null)
        {
            instantiatedQuitDialog = Instantiate(quitDialog) as QuitDialog;
            instantiatedQuitDialog.transform.parent = Camera.mainCamera.transform;
            instantiatedQuitDialog.transform.localPosition = Vector3.forward * 2;
        }
        else
        {
            instantiatedQuitDialog.OnPressedNo();
        }
    }

    // Keep the quit button in the same relative position
    void LateUpdate()
    {
        // The point is 33 pixels in from the left and top, because screen y counts up from the
        // bottom, and it is pushed 0.5 units forward.
        transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(33, Camera.mainCamera.pixelHeight - 33, 0)) + Vector3.forward * 0.5f;
    }
}

/*
 * One color choice in a picker. Initialize stores the color and slot number, marks the mesh
 * selected when it matches ConsoleController's selected color, sizes the box collider to the mesh,
 * and deactivates the button while a coroutine animates the mesh after a delay. A choice is
 * reported through the static ColorSelected action. It fires on a matching touch release, on
 * TriggeredByController, or every frame the number key for idNumber is held. Dismiss deactivates
 * the button and passes the delay to the mesh.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class SelectColorButton : Control
{
    /// <summary>
    /// Static, so all buttons share one subscriber list and each passes its own color.
    /// </summary>
    public static System.Action<Color> ColorSelected;
    public ColorPickerLineMesh pickerMesh;
    
    Color color;
    /// <summary>
    /// Slots 1 to 9 map to keys 1 to 9 and slot 10 maps to key 0; other values have no key.
    /// </summary>
    int idNumber;
        
    public override void OnTouchBegin(TouchRecorder.TouchRecord touchRecord)
    {
        base.OnTouchBegin(touchRecord);
    }

    public override void OnTouchEnd(TouchRecorder.TouchRecord touchRecord)
    {
        // A release counts only if this button was pressed, is active, and the same finger lifts.
        if (!isPressed)
            return;
        
        if (!IsActive)
            return;
        
        if (fingerID != touchRecord.fingerID)
            return;
        
        isPressed = false;
        if (ColorSelected != null)
            ColorSelected(color);
    }
    
    public void Initialize(Color _color, float animateInDelay, int _idNumber)
    {    	
    	idNumber = _idNumber;
    	
    	color = _color;
        pickerMesh.color = color;
        pickerMesh.isSelected = color == ConsoleController.Instance.SelectedColor;        
    	
    	StartCoroutine(SuperCheatyBugFixieCoroutine(animateInDelay));
    	
    	BoxCollider collider = GetComponent<BoxCollider>();
    	// The collider spans from -0.5 to selectedLength+0.5 on Y. For example, selectedLength 4
    	// gives center 2 and height 5.
    	collider.center = new Vector3(0f, pickerMesh.selectedLength * 0.5f, 0f);
    	collider.size = new Vector3(pickerMesh.width, pickerMesh.selectedLength + 1f, 0.01f);
    }
    
    IEnumerator SuperCheatyBugFixieCoroutine(float animateInDelay)
    {
        isActive = false;
        // Waits at least 0.25 s: a delay of 0.1 waits 0.25, and a delay of 1 waits 1.
        if (animateInDelay > 0.25f)
            yield return new WaitForSeconds(animateInDelay);
        else
            yield return new WaitForSeconds(0.25f);
        pickerMesh.PickerAnimateToAppropriateState(0f);
    }
    
    public void Dismiss(float optionalDelay = 0f)
    {
    	IsActive = false;
    	pickerMesh.Dismiss(optionalDelay);
    }
    
    void Update()
    {
    	// With no NavigationManager, keys work without checking isActive. Otherwise the current
    	// screen must be a lattice and the button active.
    	if( NavigationManager.Instance == null || ( NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Lattice && isActive ) )
    	{
    		// GetKey stays true while held, so ColorSelected fires every frame the key is down.
    		if( ( idNumber == 1 && Input.GetKey(KeyCode.Alpha1) ) ||
    				( idNumber == 2 && Input.GetKey(KeyCode.Alpha2) ) ||
    				( idNumber == 3 && Input.GetKey(KeyCode.Alpha3) ) ||
    				( idNumber == 4 && Input.GetKey(KeyCode.Alpha4) ) ||
    				( idNumber == 5 && Input.GetKey(KeyCode.Alpha5) ) ||
    				( idNumber == 6 && Input.GetKey(KeyCode.Alpha6) ) ||
    				( idNumber == 7 && Input.GetKey(KeyCode.Alpha7) ) ||
    				( idNumber == 8 && Input.GetKey(KeyCode.Alpha8) ) ||
    				( idNumber == 9 && Input.GetKey(KeyCode.Alpha9) ) ||
    				( idNumber == 10 && Input.GetKey(KeyCode.Alpha0) ) )
    		{
    			if (ColorSelected != null)
					ColorSelected(color);
    		}
    	}
    }
    
    public override void TriggeredByController()
    {
        if (!IsActive)
            return;
        
        // Clears any pending press so a later touch release does not report the color again.
        isPressed = false;
        if (ColorSelected != null)
            ColorSelected(color);
    }
}

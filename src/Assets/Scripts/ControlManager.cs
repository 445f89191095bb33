/*
 * Drives an on-screen cursor from gamepad axes and sends the first touch to the nearest active
 * Control hit by a raycast. Each frame Update reads the stick and picks a ControllerTarget. On a
 * Lattice screen it slides along the visible swipe buttons; otherwise it takes the target nearest
 * a world point. It then moves the cursor quad built in Start, and the Click button triggers
 * whichever target was last chosen. Touch events come from TouchRecorder through handlers hooked
 * in OnEnable and unhooked in OnDisable, with isDown letting one touch through at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlManager : MonoBehaviour {
	
	// Lazy singleton
	private static ControlManager s_Instance = null;
	public static ControlManager Instance {
		get {
			// FindObjectOfType runs only while the cache is empty; when no ControlManager exists
			// it logs and returns null, and the search is repeated on the next access.
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(ControlManager)) as ControlManager;
				if (s_Instance == null)
					Debug.Log("Error: There needs to be exactly one ControlManager in the scene.");
			}
			return s_Instance;
		}
	}
	
	void OnEnable()
	{
		TouchRecorder.OnTouchBegin += OnTouchBegin;
		TouchRecorder.OnTouchMove += OnTouchMove;
		TouchRecorder.OnTouchEnd += OnTouchEnd;
	}
	
	void OnDisable()
	{
		TouchRecorder.OnTouchBegin -= OnTouchBegin;
		TouchRecorder.OnTouchMove -= OnTouchMove;
		TouchRecorder.OnTouchEnd -= OnTouchEnd;
	}
	
	public bool isDown = false;
	public Texture2D cursor;
	bool hasFullscreenBeenPressed = false;
	public Texture2D cursorDown;
	public Vector2 cursorHotspot;
	ControllerCursor cursorObject;
	ControllerTarget controllerTarget;
	
	void Start () {
		// The cursor is a quad made at runtime, and Update uses cursorObject without a null check,
		// so Update depends on Start having run.
		GameObject newCursorObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
		newCursorObj.name = "+Cursor";
		newCursorObj.renderer.material.shader = Shader.Find("iPhone/Transparent And Color Unlit");
		newCursorObj.renderer.material.mainTexture = cursor;
		cursorObject = newCursorObj.AddComponent<ControllerCursor>();
	}
	
	void Update () {
		if(Camera.main == null) {
			return;
		}
		Vector2 AxisInput = new Vector2 (Input.GetAxisRaw ("x"), -Input.GetAxisRaw ("y"));
		// A centered stick clears both the cursor target and controllerTarget, so Click does
		// nothing until the stick moves again.
		if (AxisInput.x == 0 && AxisInput.y == 0) {
			cursorObject.SetTarget(Vector3.zero);
			controllerTarget = null;
		}  else if (NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Lattice) {
			LatticeControllerTargetingUpdate(AxisInput);
		} else {
			StandardControllerTargetingUpdate(AxisInput);
		}
		if (Input.GetButtonDown ("Click")) {
			if(controllerTarget != null) {
				controllerTarget.Trigger();
			}
		}
		if (Input.GetButtonDown ("Left Bumper")) { 
			ConsoleController.Instance.CycleToNextColor(-1);
		} else if (Input.GetButtonDown ("Right Bumper")) {
			ConsoleController.Instance.CycleToNextColor (1);
		}
	}
	
	void LatticeControllerTargetingUpdate(Vector2 inputAxis) {
		// A positive (already inverted) vertical axis drops out of lattice mode into
		// nearest-target selection.
		if(inputAxis.y > 0) {
			StandardControllerTargetingUpdate(inputAxis);
			return;
		}
		List<ControllerTarget> actionableConsoleControls = new List<ControllerTarget>();
		//FILTER RELEVANT TARGETS
		foreach(ControllerTarget target in FindObjectsOfType(typeof(ControllerTarget))) {
			if(target.linkedControl == null || !target.linkedControl.isActive) {
				continue;
			}
			// Only active, on-camera targets carrying a LineSwipeButton or UndoSwipeButton are
			// candidates; with none found, selection falls back to the nearest-target path.
			if(target.gameObject.activeInHierarchy && target.gameObject.activeSelf) { 
				if(target.renderer.IsVisibleFrom(Camera.main)) {
					//found target, is it on screen etc...
					if(target.GetComponent<LineSwipeButton>() != null || target.GetComponent<UndoSwipeButton>() != null) {
						actionableConsoleControls.Add(target);
					}
				}
			}
		}
		//FIND TARGET
		ControllerTarget optTarget = null;
		if(actionableConsoleControls.Count == 0) {
			StandardControllerTargetingUpdate(inputAxis);
			return;
		}
		//ORDER BY CLOSEST ON LINE
		actionableConsoleControls.Sort(delegate(ControllerTarget a, ControllerTarget b) {
			// Sorted left to right, and among equal x from top to bottom, so the list reads as one
			// line the stick can sweep along.
			if(a.transform.position.x == b.transform.position.x) {
				return b.transform.position.y.CompareTo(a.transform.position.y); //b cause up needs to be <
			} else {
				return a.transform.position.x.CompareTo(b.transform.position.x);
			}
		});
		// The raw x axis in [-1, 1] becomes a fraction of the list: with 4 targets, x = 0 gives 4
		// * 0.5 = 2, and x = 1 gives 4, which the clamp turns into the last index 3.
		float percent = (Input.GetAxisRaw ("x") + 1) / 2.0f;
		int index = Mathf.Clamp((int)Mathf.Round(actionableConsoleControls.Count * percent),0,actionableConsoleControls.Count-1);
		optTarget = actionableConsoleControls[index];	
		//SET CURSOR
		if(optTarget != null) {
			controllerTarget = optTarget;
			cursorObject.SetTarget(controllerTarget.transform.position);
		} else {
			controllerTarget = null;
			cursorObject.SetTarget(Vector3.zero);
		}
	}
	
	void StandardControllerTargetingUpdate(Vector2 inputAxis) {
		// The stick spans the whole view: on an 800 by 600 camera, x = 0.5 maps to 0.5 * 400 + 400
		// = 600 pixels, and a centered stick maps to the screen center.
		Vector3 screenCenter = new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0);
		//SET CURSOR LOCATION
		Vector3 screenPos = new Vector3((inputAxis.x * screenCenter.x) + screenCenter.x, (inputAxis.y * screenCenter.y) + screenCenter.y, 0);
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
		//FILTER RELEVANT TARGETS
		Object[] targetList = FindObjectsOfType(typeof(ControllerTarget));
		// Unlike the lattice path there is no visibility filter; the nearest active linked target
		// by squared distance wins, and the <= lets a later target replace an equally distant one.
		float bestDist = float.MaxValue;
		Vector3 optPosition = Vector3.zero;
		ControllerTarget optTarget = null;
		foreach (Object target in targetList)
		{
			// This local hides the field of the same name; the field is set only after the loop.
			ControllerTarget controllerTarget = target as ControllerTarget;
			if(controllerTarget.linkedControl == null || !controllerTarget.linkedControl.isActive) {
				continue;
			}
			if (controllerTarget.gameObject.activeInHierarchy && controllerTarget.gameObject.activeSelf)
			{
				// target is active, let's see if its within our cursor boundary
				Vector3 dist = controllerTarget.transform.position - worldPos;
				float mag = dist.sqrMagnitude;
				if (mag <= bestDist)
				{
					// possible target
					bestDist = mag;
					optPosition = controllerTarget.transform.position;
					optTarget = controllerTarget;
				}
			}
		}
		if(optTarget != null) {
			controllerTarget = optTarget;
			cursorObject.SetTarget(optPosition);
		} else {
			controllerTarget = null;
			cursorObject.SetTarget(Vector3.zero);
		}
	}
	
	void OnTouchBegin (TouchRecorder.TouchRecord touchRecord)
	{
		// A touch that begins while another is held is ignored until OnTouchEnd clears isDown.
		if (isDown) {
			return;
		}
		isDown = true;
		// isDown is set even when nothing is hit, so an empty tap still holds off other touches
		// until it ends.
		Control control = TouchedControl(touchRecord);
		if(control != null) {
			control.OnTouchBegin(touchRecord);	
		}
	}
	
	void OnTouchMove (TouchRecorder.TouchRecord touchRecord)
	{
		if (!isDown) {
			return;		
		}
	}
	
	void OnTouchEnd (TouchRecorder.TouchRecord touchRecord)
	{
		if (!isDown) {
			return;	
		}
		isDown = false;	
	}
	
	public Control TouchedControl (TouchRecorder.TouchRecord touchRecord)
	{
		Ray ray = Camera.mainCamera.ScreenPointToRay(touchRecord[0].position);
		// Only layer 9 is cast against; RaycastAll gives hits in no set order, so they are sorted
		// nearest first and the first active Control along the ray wins, even behind an inactive
		// one.
		RaycastHit[] rayHits = Physics.RaycastAll (ray, Camera.mainCamera.farClipPlane, 1 << 9);
		System.Array.Sort (rayHits, delegate(RaycastHit x, RaycastHit y) {
			return x.distance.CompareTo(y.distance);
        });
		foreach(RaycastHit rayHit in rayHits) {
			Control control = rayHit.transform.gameObject.GetComponent<Control>();
			if (control != null && control.isActive) {
				return control;	
			}
		}
		return null;
	}
	
}

public static class RendererExtensions
{
    /// <summary>
    /// Tests the renderer's world bounding box against the camera's six frustum planes, so a box
    /// partly inside counts as visible and occlusion is not considered.
    /// </summary>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }
}

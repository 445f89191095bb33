/*
 * Builds a row of color picker buttons for a lattice's color scheme and keeps track of which
 * scheme color is currently selected. Activate clears any earlier pickers, creates one
 * SelectColorButton child per scheme color laid out along local x, and selects the first color.
 * The selected color changes only through the static SelectColorButton.ColorSelected event, which
 * this component listens to while enabled. CycleToNextColor raises that same event rather than
 * writing the field itself, so other listeners hear keyboard-style cycling too.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsoleController : MonoBehaviour {
    #region Singleton
    private static ConsoleController s_Instance = null;

    public SelectColorButton colorPickerButtonPrefab;
    /// <summary>
    /// Finds the scene's instance on first access and caches it; if none exists it logs and returns
    /// null, so callers must handle a null result.
    /// </summary>
    public static ConsoleController Instance {
        get {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(ConsoleController)) as ConsoleController;
                if (s_Instance == null) {
                    Debug.Log("Error: There needs to be exactly one ConsoleController in the scene.");
                }
            }
            
            return s_Instance;
        }
    }
    #endregion

    /*--------
     * Fields*
     *--------*/

    private Lattice lattice;
    private ColorScheme colorScheme;
    private Color selectedColor;

    public float pickerSpacing = 0.91f;
    /// <summary>
    /// Captured in Start from the authored position, so SetPosition places the console relative to
    /// where it sat in the scene.
    /// </summary>
    private Vector3 initialScreenOffset = Vector3.zero;
    private List<SelectColorButton> instantiatedColorPickers = new List<SelectColorButton>();

    /*------------
     * Properties *
     *------------*/

    public Color SelectedColor {
        get { return selectedColor; }
    }

    /*---------------
     * Unity Methods *
     *---------------*/

    void Start() {
        initialScreenOffset = transform.position;
	}

    /// <summary>
    /// Subscribing only while enabled means a disabled console ignores selections and cannot be
    /// called back after being disabled.
    /// </summary>
    public void OnEnable() {
        SelectColorButton.ColorSelected += ColorSelected;
    }

    public void OnDisable() {
        SelectColorButton.ColorSelected -= ColorSelected;
    }

    public void SetPosition(Vector3 position) {
        // Example: position (1,0,0) with an initial offset of (0,-2,0) puts the console at
        // (1,-2,0).
        transform.position = position + initialScreenOffset;
    }

    /*-----------------
     * Public Methods *
     *-----------------*/

    public void Activate(Lattice _lattice) {
        // Destroys the previous pickers first so repeated activation does not stack rows; this
        // also resets the selection to the old scheme's first color.
        Deactivate();

        lattice = _lattice;
        colorScheme = lattice.colorScheme;
        
        if (colorScheme == null) {
            Debug.LogError("There is no Color Scheme defined for the current lattice!");
            return;
        }
        
        int numColors = lattice.colorScheme.colors.Length;
        // Example: 3 colors at spacing 0.91 give startingX = -0.91, so the pickers sit at x =
        // -0.91, 0 and 0.91.
        float startingX = -(numColors - 1) * pickerSpacing * 0.5f; //Centers the pickers around 0
        int numPicker = 0;
        
        for (int i = 0; i < colorScheme.colors.Length; i++) {
            Color color = colorScheme.colors[i];
            SelectColorButton picker = Instantiate(colorPickerButtonPrefab) as SelectColorButton;
            picker.gameObject.transform.parent = transform;
            picker.gameObject.transform.localRotation = Quaternion.identity;
            picker.gameObject.transform.localPosition = new Vector3(startingX + numPicker * pickerSpacing, 0, 0); 

            // The second argument grows by 0.25 for each picker in order, and the third is the
            // picker's 1-based position in the scheme.
            picker.Initialize(color, 0.25f * numPicker, i+1);
            instantiatedColorPickers.Add(picker);
            numPicker++;
        }
        // Sets the selection directly through the handler, so the scheme needs at least one color.
        ColorSelected(colorScheme.colors[0]);
    }

    public void Dismiss() {
        // Each picker gets 0.1 more delay than the one before: 0, 0.1, 0.2 and so on.
        float delay = 0;
        foreach (SelectColorButton picker in instantiatedColorPickers) {
            picker.Dismiss(delay);
            delay += 0.1f;
        }
    }

    public void Deactivate() {
        foreach (SelectColorButton picker in instantiatedColorPickers) {
            Destroy(picker.gameObject);
        }
        // colorScheme is null until the first successful Activate, so the selection is left alone
        // then.
        if (colorScheme != null) {
            selectedColor = colorScheme.colors[0];
        }
        instantiatedColorPickers.Clear();
    }

    private void ColorSelected(Color color) {
        selectedColor = color;
    }

    public void CycleToNextColor(int direction) {

        // Make sure everything is instantiated
        if (lattice == null || colorScheme == null) {
            return;
        }

        // Only the sign of direction matters; the index wraps at both ends. Example: with 4 colors
        // at index 3 and direction +1, 4 wraps to 0; at index 0 and direction -1, -1 wraps to 3.
        int currentIndex = colorScheme.GetColorSchemeIndex(selectedColor);
        int newIndex = currentIndex;

        if (direction > 0) {
            newIndex++;
        } else if (direction < 0) {
            newIndex--;
        }

        if (newIndex < 0) {
            newIndex = colorScheme.colors.Length - 1;
        } else if (newIndex >= colorScheme.colors.Length) {
            newIndex = 0;
        }
        // The null check covers the case where nothing is subscribed; when this console is enabled
        // it receives the event and updates selectedColor.
        if (SelectColorButton.ColorSelected != null) SelectColorButton.ColorSelected(colorScheme.colors[newIndex]);
    }
}

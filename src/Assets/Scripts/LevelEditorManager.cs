/*
 * Runs a level editor over inspector-filled waves of Lattice assets, keeping one LatticeInstance
 * on screen for the current wave and lattice indices. OpenWaveAtLattice picks the lattice and
 * spawns its instance; the navigation and restart methods first destroy the current instance and
 * deactivate the console, then call it. ReportColors reads the squares back as color-scheme
 * indices, and a debug button refills every color strip at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelEditorManager : MonoBehaviour {
	
	private static LevelEditorManager s_Instance = null;
	public static LevelEditorManager Instance {
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(LevelEditorManager)) as LevelEditorManager;
			}
			return s_Instance;
		}
	}
	[System.Serializable]
	public class Wave {
		public string name;
		public Lattice[] lattices;
	}
	private bool editMode = true;
	public Wave[] waves;
	private Lattice currentLattice;
	public Lattice CurrentLattice {
		get { return currentLattice; }
	}
	public LatticeInstance currentLatticeInstance;
	private int currentWaveIndex;
	private int currentLatticeIndex;
	public LatticeInstance latticeInstancePrefab;
	
	void Start () {
		OpenWaveAtLattice(0, 0);
	}
	
	/// <summary>
	/// Indices are clamped rather than rejected: with waves of 3 and 2 lattices, (1, 5) logs the
	/// warning and opens wave 1, lattice 1; negative values become 0. The short-circuit keeps the
	/// check from indexing a wave that doesn't exist.
	/// </summary>
	public void OpenWaveAtLattice(int waveIndex, int latticeIndex) {
		waveIndex = Mathf.Max(0, waveIndex);
		latticeIndex = Mathf.Max(0, latticeIndex);
			
		if(waves.Length <= waveIndex || waves[waveIndex].lattices.Length <= latticeIndex) {
			Debug.LogWarning("You are out of Lattices or Levels!");
		}
		waveIndex = Mathf.Min(waves.Length - 1, waveIndex);
		latticeIndex = Mathf.Min(waves[waveIndex].lattices.Length - 1, latticeIndex);
		
		currentWaveIndex = waveIndex;
		currentLatticeIndex = latticeIndex;
		currentLattice = waves[waveIndex].lattices[latticeIndex];
		// A new instance is made on every call, so callers destroy the old one first or two
		// lattices would be on screen.
		currentLatticeInstance = Instantiate(latticeInstancePrefab) as LatticeInstance;
		currentLatticeInstance.Initialize();
		currentLatticeInstance.AnimateIn(0f);
	}
	
	public void GoToNextLattice() {
		if(currentLatticeInstance != null) {
			Destroy(currentLatticeInstance.gameObject);
		}
		ConsoleController.Instance.Deactivate();
		// Past the end of a wave it moves to the next wave's first lattice; after the final wave
		// the clamp in OpenWaveAtLattice lands on the last wave's first lattice.
		if(waves[currentWaveIndex].lattices.Length <= currentLatticeIndex + 1) { //wave is done
			OpenWaveAtLattice(currentWaveIndex + 1, 0);
		} else {
			OpenWaveAtLattice(currentWaveIndex, currentLatticeIndex + 1);
		}
	}
	
	public void GoToPreviousLattice() {
		if(currentLatticeInstance != null) {
			Destroy(currentLatticeInstance.gameObject);
		}
		ConsoleController.Instance.Deactivate();
		// From lattice 0 it steps back to the previous wave's last lattice; at wave 0 it asks for
		// (-1, 0), which clamps to (0, 0).
		if(currentLatticeIndex <= 0) { //wave is done
			OpenWaveAtLattice(currentWaveIndex - 1, currentWaveIndex > 0 ? waves[currentWaveIndex - 1].lattices.Length - 1 : 0);
		} else {
			OpenWaveAtLattice(currentWaveIndex, currentLatticeIndex - 1);
		}
	}
	
	public void RestartLattice() {
		Destroy(currentLatticeInstance.gameObject);
		ConsoleController.Instance.Deactivate();
		OpenWaveAtLattice(currentWaveIndex, currentLatticeIndex);
	}
	
	public int[] ReportColors() {
		int[] colorIndexList = new int[currentLattice.lattice.Length];
		for(int lat = 0; lat < currentLattice.lattice.Length; lat++) {
			Color currentColor = currentLatticeInstance.instantiatedColorSquares[lat].ReportColor();
			// Each square's color is matched exactly against the scheme; a match overwrites any -1
			// written on earlier mismatches, so an unmatched square ends as -1.
			for(int col = 0; col < currentLattice.colorScheme.colors.Length; col++) {
				if(currentLattice.colorScheme.colors[col] == currentColor) {
					colorIndexList[lat] = col;
					break;
				}
				colorIndexList[lat] = -1;
			}
		}
		return colorIndexList;
	}
	
	public void UpdateColorSquares() {
		currentLatticeInstance.UpdateColorSquares();
		// A lattice of size 3 needs 9 squares; any other count rebuilds the instance from the
		// current indices.
		if(currentLattice.size * currentLattice.size != currentLatticeInstance.instantiatedColorSquares.Count) {
			Destroy(currentLatticeInstance.gameObject);
			ConsoleController.Instance.Deactivate();
			OpenWaveAtLattice(currentWaveIndex, currentLatticeIndex);
		}
	}
	
	void OnGUI() {
		// Debug button in the top-right corner, 100 pixels square with a 10 pixel margin.
		if(GUI.Button(new Rect(Screen.width - 110, 10, 100, 100), "Random Colors")) {
			GenerateRandomColors();
		}
	}
	
	public void GenerateRandomColors() {
		StartCoroutine(GenerateRandomColorsCoroutine());
	}
	
	IEnumerator GenerateRandomColorsCoroutine() {
		currentLatticeInstance.activeColorStrips.Clear();
		List<LineController> randomLineOrder = new List<LineController>();
		List<LineController> swapList = new List<LineController>();
		swapList.AddRange(currentLatticeInstance.allColorStrips);
		// Draws each remaining strip at random without replacement (the integer Random.Range
		// excludes its upper bound), giving a shuffled order of all strips.
		for(int i = 0; i < currentLatticeInstance.allColorStrips.Count; i++) {
			int swapIndex = Random.Range(0, swapList.Count);
			randomLineOrder.Add(swapList[swapIndex]);
			swapList.RemoveAt(swapIndex);
		}
		swapList.Clear();
		swapList = null;
		foreach(LineController lineControllerToActivate in randomLineOrder) {
			int randomColorIndex = Random.Range(0, currentLattice.colorScheme.colors.Length);
			lineControllerToActivate.ForceCreate(currentLattice.colorScheme.colors[randomColorIndex]);
			// One strip gets a random scheme color every 0.2 seconds, so the fill plays out over
			// time rather than in one frame.
			yield return new WaitForSeconds(0.2f);
		}
	}
}

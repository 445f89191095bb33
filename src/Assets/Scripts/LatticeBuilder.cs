/*
 * Tracks the lattice being played and its spawned LatticeInstance. On Start it reads the current
 * lattice from NavigationManager, instantiates the prefab and hands the lattice to the console.
 * GoToNextLattice destroys that instance, deactivates the console, advances NavigationManager and
 * opens again.
 */
using UnityEngine;

public class LatticeBuilder : MonoBehaviour
{

    private static LatticeBuilder s_Instance = null;
    public static LatticeBuilder Instance
    {
        get {
            if(s_Instance == null) {
                // The instance is found on first access and then cached. If the scene has none,
                // this logs and returns null, and it searches again on every access until one
                // exists.
                s_Instance = FindObjectOfType(typeof (LatticeBuilder)) as LatticeBuilder;
                if (s_Instance == null)
                    Debug.Log("Error: There needs to be exactly one LatticeBuilder in the scene.");
            }
            return s_Instance;
        }
    }
    
    [System.Serializable]
    public class Wave
    {
        public string name;
        public Lattice[] lattices;
    }
    
    Lattice currentLattice;
    public bool requireAllStripsFilled;

    public Wave[] waves;

    private LatticeInstance currentLatticeInstance;
    
    public LatticeInstance latticeInstancePrefab;
    public ConsoleController console;

    #region accessors
    public Lattice CurrentLattice { get { return currentLattice; } }
    #endregion

    void Start()
    {
        OpenWaveAtCurrentLattice();
    }
    
    public void OpenWaveAtCurrentLattice() 
    {
        currentLattice = NavigationManager.CurrentLattice;
        currentLatticeInstance = Instantiate(latticeInstancePrefab) as LatticeInstance;
        console.Activate(currentLattice);   
    }

    public void GoToNextLattice()
    {
        //destroy this lattice and build next
        Destroy(currentLatticeInstance.gameObject);
        ConsoleController.Instance.Deactivate();
        // This must run before OpenWaveAtCurrentLattice, which reads
        // NavigationManager.CurrentLattice for the lattice to open.
        NavigationManager.GotoNextSet();
        OpenWaveAtCurrentLattice();
    }
}

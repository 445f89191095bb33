/*
 * Walks the saved progress of every set, wave and lattice held by SetManager and reports matching
 * achievements through AchievementManager.ReportAchievementIfNotComplete, so CheckForAchievements
 * can be called again after any progress change. The Instance property finds the one checker in
 * the scene on first use and caches it. Achievement names are built from the data: a set's
 * lowercased name, or a lattice size, plus ".complete" or ".perfect".
 */
using UnityEngine;

public class AchievementChecker : MonoBehaviour {
    
    /// <summary>
    /// Stays null until Instance finds a checker in the scene.
    /// </summary>
    private static AchievementChecker s_Instance = null;
    
    public static AchievementChecker Instance {
        get {
            // Search for existing instance.
            if (s_Instance == null) {
                // FindObjectOfType scans the loaded objects, so while no checker exists this
                // search and the log below repeat on every access.
                s_Instance = (AchievementChecker) FindObjectOfType(typeof (AchievementChecker));
     
                // none found, which is a problem
                if(s_Instance == null) {
                    Debug.Log("Achievements are not reported, there is no achievement checker in the scene.");
                }
            }
     
            return s_Instance;
        }
    }
	
    /// <summary>
    /// Treats the first wave of the first set as the tutorial, so sets[0] and its waves[0] must
    /// exist. Example names: a set called "Basics" gives "basics.complete", and a perfected 4-wide
    /// lattice gives "4x4.perfect".
    /// </summary>
    public void CheckForAchievements() {
        
        // Tutorial
        if(SetManager.Instance.sets[0].waves[0].AllCompleted)
            AchievementManager.ReportAchievementIfNotComplete("tutorial.complete", 100);
        
        // TOTAL PERFECT COUNT CHECK
        int totalPerfectedCount = 0;
        // Becomes true only when a non-tutorial wave holds a perfected lattice, and it gates
        // "first.perfect".
        bool anyLargeOrDifficult = false;
        
        foreach(Set set in SetManager.Instance.sets) {
            if(set.AllCompleted) {
                string achievementName = set.setName.ToLower() + ".complete";
                AchievementManager.ReportAchievementIfNotComplete(achievementName, 100);
            }
            
            if(set.AllPerfect) {
                // SET SPECIFIC ACHIEVEMENTS
                string achievementName = set.setName.ToLower() + ".perfect";
                AchievementManager.ReportAchievementIfNotComplete(achievementName, 100);
            }
            
            // Add the status achievements to our current grand count!
            totalPerfectedCount += set.GetLatticeCountByStatus(LatticeStatus.Perfected);
        
            // COMPLETE LATTICE CHECK
            foreach(Wave w in set.waves) {
                
                // Skip tutorial
                if(w == SetManager.Instance.sets[0].waves[0])
                    continue;
                
                // These flags are reset for each wave, so each wave reports at most one
                // size-complete and one size-perfect name, taken from the first lattice that
                // qualifies. Example: a wave with a Completed 3x3 then a Perfected 4x4 reports
                // 3x3.complete and 4x4.perfect, but not 4x4.complete.
                bool setCompleted = false;
                bool setPerfected = false;
                
                foreach(Lattice l in w.lattices) {
                    // A perfected lattice also counts as completed.
                    bool completed = (l.status == LatticeStatus.Completed || l.status == LatticeStatus.Perfected);
                    bool perfected = (l.status == LatticeStatus.Perfected);
                    
                    if(!setCompleted && completed) {
                        setCompleted = true;
                        
                        string achievementName = l.size + "x" + l.size + ".complete";
                        AchievementManager.ReportAchievementIfNotComplete(achievementName, 100);
                    }
                    if(!setPerfected && perfected) {
                        setPerfected = true;
                        anyLargeOrDifficult = true;
                        
                        string achievementName = l.size + "x" + l.size + ".perfect";
                        AchievementManager.ReportAchievementIfNotComplete(achievementName, 100);
                    }
                }
            }
            
        }
        // Big list of whatever
        if(totalPerfectedCount == 200)
            AchievementManager.ReportAchievementIfNotComplete("twohundred.perfect", 100);
        // These thresholds are compared with equality, so a total of 101 matches none of them.
        if(totalPerfectedCount == 100)
            AchievementManager.ReportAchievementIfNotComplete("onehundred.perfect", 100);
        if(totalPerfectedCount == 50)
            AchievementManager.ReportAchievementIfNotComplete("fifty.perfect", 100);
        if(totalPerfectedCount == 10)
            AchievementManager.ReportAchievementIfNotComplete("ten.perfect", 100);
        
        // The total comes from GetLatticeCountByStatus over whole sets, while anyLargeOrDifficult
        // is fed only by non-tutorial waves.
        if(totalPerfectedCount > 0 && anyLargeOrDifficult)
            AchievementManager.ReportAchievementIfNotComplete("first.perfect", 100);
    }
}

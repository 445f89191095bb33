/*
 * A trigger on the navigation line's path. When a NavLine collider enters, it interrupts that
 * line's LineController and asks NavigationManager to open the next screen with its Transition.
 * With fireOnTriggerExit set, it instead goes Back when the line leaves and releases the
 * interruption. A set-to-set move may be redirected to the upsell screen.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TransitionPoint : MonoBehaviour {
    // Either you're doing the transition or on a transition, not both
    public NavigationManager.ScreenType nextScreenType;
    
    // TransitionData
    public Transition transitionMovement;
    /// <summary>
    /// Chooses between opening on enter and going back on exit; a point does only one of these.
    /// </summary>
    public bool fireOnTriggerExit;
    
    // For next Wave
    public int waveIndex;
    
    void OnTriggerEnter(Collider collider) {
        if(collider.tag != "NavLine")
            return;
        
        if(!fireOnTriggerExit) {
            if(collider.transform.parent == null)
                Debug.LogError("TransitionPoint: Collider doesn't have a parent!");
            
            // The NavLine collider is expected on a child of the object that carries the
            // LineController.
            collider.transform.parent.GetComponent<LineController>().NavLineInterrupt(true);
            
            NavigationManager.ScreenType screenType = nextScreenType;
            if(nextScreenType == NavigationManager.ScreenType.Wave)
            {
                // The wave index is stored before OpenScreen, so it is already in place when the
                // screen opens.
                NavigationManager.currentWaveIndex = waveIndex;
            }
            // We interrupt to the upsell when moving from a free set to a paid one without crawling
            else if(NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Set
                && nextScreenType == NavigationManager.ScreenType.Set
                && !NavCrawler.IsCrawling
                && NavigationManager.CurrentSet.waves[0].lattices[0].purchaseKey == null
                && NavigationManager.NextSet != null
                && NavigationManager.NextSet.waves[0].lattices[0].purchaseKey != null
                && PlatformSettings.ShouldShowUpsellSet) {
                // Only the first lattice of each set's first wave is checked to decide whether
                // that set is paid.
                screenType = NavigationManager.ScreenType.UpsellSet;
            }
                    
            if(NavigationManager.Instance == null)
                Debug.LogError("TransitionPoint: NavigationManager is NULL!");

            NavigationManager.Instance.OpenScreen(screenType, transitionMovement);
        }
    }
    
    void OnTriggerExit(Collider collider) {
        if(collider.tag != "NavLine")
            return;
        
        if(fireOnTriggerExit) {
            // Back is called before the line's interruption is released.
            NavigationManager.Instance.Back(transitionMovement);
            collider.transform.parent.GetComponent<LineController>().NavLineInterrupt(false);
        }
    }
}

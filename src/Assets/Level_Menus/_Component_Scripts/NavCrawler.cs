/*
 * Creates a temporary object that drives navigation one set at a time toward a target index. Each
 * time a SetInstance becomes ready or regains focus, it compares NavigationManager.currentSetIndex
 * with the target, then either forces the next set line forward or undoes the previous one. It
 * destroys itself when the indices match. While it exists, IsCrawling is true and further
 * CrawlToSet calls are ignored. StartCrawl makes the first move.
 */
using UnityEngine;
using System.Collections;

// NOTE: NAVIGATION CRAWLER CAN NOT GO BACKWARDS!!!
public class NavCrawler : MonoBehaviour {
    
    /// <summary>
    /// Remains -1 until CrawlToSet assigns it.
    /// </summary>
    private int targetSetIndex = -1;
    
    #region Static
    private static NavCrawler navCrawlerInstance = null;
    
    public static bool IsCrawling {
        get {
            // The static field is not cleared here, but once the object is destroyed, Unity's
            // overloaded == makes the destroyed component compare equal to null, so IsCrawling
            // turns false.
            return navCrawlerInstance != null;
        }
    }
    
    public static void CrawlToSet(int index) {
        if(IsCrawling)
            return;
        
        GameObject crawler = new GameObject("+NavCrawler");
        navCrawlerInstance = crawler.AddComponent<NavCrawler>();
        navCrawlerInstance.targetSetIndex = index;
    }
    
    public static void StartCrawl() {
        if(navCrawlerInstance != null)
            navCrawlerInstance.ActuateCrawl();
    }
    #endregion
    
    #region Initialization and cleanup
    /// <summary>
    /// The handlers are attached only while the component is enabled; OnDisable also runs on
    /// destroy and detaches them.
    /// </summary>
    private void OnEnable() {
        SetInstance.OnSetInstanceReady += OnSetInstanceReady;
        SetInstance.OnSetInstanceRefocus += OnSetInstanceRefocus;
    }
    
    private void OnDisable() {
        SetInstance.OnSetInstanceReady -= OnSetInstanceReady;
        SetInstance.OnSetInstanceRefocus -= OnSetInstanceRefocus;
    }
    #endregion
    
    #region Events
    private void OnSetInstanceReady(SetInstance setInstance) {
        if(NavigationManager.currentSetIndex == targetSetIndex)
        {
            Destroy(gameObject);
            return;
        }
        
        if(targetSetIndex > NavigationManager.currentSetIndex) {
            // Forcing the next set line advances one set, which raises OnSetInstanceReady again on
            // the following set, and this repeats until the indices match.
            setInstance.nextSetLine.ForceCreate(setInstance.nextSetLine.line.color);
        }
    }
    
    private void OnSetInstanceRefocus(SetInstance setInstance) {
        if(NavigationManager.currentSetIndex == targetSetIndex)
        {
            Destroy(gameObject);
            return;
        }
        
        if(targetSetIndex < NavigationManager.currentSetIndex) {
            StartCoroutine(WaitToCrawlBackwards());
        }
    }
    
    /// <summary>
    /// Waits until LineController.globalActiveLine is null before undoing.
    /// </summary>
    IEnumerator WaitToCrawlBackwards()
    {
        while(LineController.globalActiveLine != null) {
            yield return null;
        }
        
        SetInstance prevSetInstance = new SetInstance();
        // The previous set is second from the top of setStack; with fewer than two entries, a
        // freshly constructed SetInstance is used.
        if(SetInstance.setStack.Count - 2 >= 0) {
            prevSetInstance = SetInstance.setStack[SetInstance.setStack.Count - 2];
        }
        
        prevSetInstance.nextSetLine.ForceUndo();
    }
    #endregion
    
    private void ActuateCrawl() {
        if(targetSetIndex == NavigationManager.currentSetIndex)
            Destroy(gameObject);
        else if(targetSetIndex < NavigationManager.currentSetIndex) {
            // Backwards not implemented
            Debug.LogError("Sorry, crawling backwards is broken right now");
            SetInstance setInstance = SetInstance.setStack[SetInstance.setStack.Count - 2];
            setInstance.nextSetLine.nextLine.nextLine.ForceUndo();
        }
        else {
            // The top of setStack is the current set.
            SetInstance setInstance = SetInstance.setStack[SetInstance.setStack.Count - 1];
            setInstance.nextSetLine.ForceCreate(setInstance.nextSetLine.line.color);
        }
    }
}

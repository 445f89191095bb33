/*
 * Wraps Chartboost interstitial ads on Android behind static calls. The enabled component
 * registers itself as the instance and subscribes to Chartboost's finish and cache-failure events.
 * Start and every resume initialize the SDK, then cache the "Core" interstitial two seconds later.
 * ShowInterstitial plays a cached ad, or requests caching and returns false. A finished ad
 * re-caches the last campaign before raising OnInterstitialFinished.
 */
using UnityEngine;
using System.Collections;

public class AdManager : MonoBehaviour {
	
	public static System.Action OnInterstitialFinished = null;
	public static System.Action OnInterstitialCacheFailed;
	
	public string androidAppID;
	public string androidAppSignature;
	
	private static AdManager s_instance;
	public bool showInterstitials = true;
	
	public static bool Present {
		get {
			return s_instance != null;
		}
	}
	
	public static AdManager Instance {
		get { return s_instance; }
	}
	
	string lastCampaign = string.Empty;
	
	void OnEnable ()
	{
		s_instance = this;
		AndroidEnable();
	}
	
	void OnDisable ()
	{
		s_instance = null;
		AndroidDisable();
	}
	
	void Awake()
	{
		// Keeps the object, and so its Chartboost subscriptions, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		AndroidStart();
	}
	
	public static bool ShowInterstitial(string campaign)
	{
		// Unity's bool conversion also treats a destroyed instance as absent.
		if (!s_instance)
			return false;
		
		return s_instance.AndroidShowInterstitial(campaign);
	}
	
	public static bool ShouldShowInterstitials () {
		// Ads are suppressed when there is no instance or the flag is off, during a lattice with a
		// tutorial, or once the "Spent Real World Money" preference is non-zero.
		if (s_instance == null || !s_instance.showInterstitials)
			return false;
		
		if (NavigationManager.CurrentLattice != null && NavigationManager.CurrentLattice.tutorial != null)
			return false;
		
		return PlayerPrefs.GetInt("Spent Real World Money", 0) == 0;
	}
	
	#region Android
	
	/// <summary>
	/// Paired with AndroidDisable so each enable adds exactly one handler and each disable removes
	/// it.
	/// </summary>
	void AndroidEnable()
	{
		ChartboostAndroidManager.didFinishInterstitialEvent += OnChartboostAndroidInterstitialFinished;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += OnChartboostAndroidInterstitialCacheFailed;
	}
	
	void AndroidDisable()
	{
		ChartboostAndroidManager.didFinishInterstitialEvent -= OnChartboostAndroidInterstitialFinished;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= OnChartboostAndroidInterstitialCacheFailed;
	}
	
	void AndroidStart()
	{
		ChartboostAndroid.init(androidAppID, androidAppSignature, true);
		StartCoroutine(CacheWithDelay(2));
	}
	
	IEnumerator CacheWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		ChartboostAndroid.cacheInterstitial("Core");
	}
	
	/// <summary>
	/// Each return from pause reinitializes Chartboost and schedules another delayed cache of
	/// "Core".
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused)
			AndroidStart();
	}
	
	bool AndroidShowInterstitial(string campaign)
	{
		// Recorded even when nothing is cached, so the finish handler re-caches whichever campaign
		// was last asked for.
		lastCampaign = campaign;
		
		if (ChartboostAndroid.hasCachedInterstitial(campaign)) {
			ChartboostAndroid.showInterstitial(campaign);
			return true;
		}
		else {
			ChartboostAndroid.cacheInterstitial(campaign);
			return false;
		}
	}
	
	void OnChartboostAndroidInterstitialFinished(string result)
	{
		if (lastCampaign != string.Empty)
			ChartboostAndroid.cacheInterstitial(lastCampaign);
		
		if (OnInterstitialFinished != null)
			OnInterstitialFinished();
	}
	
	void OnChartboostAndroidInterstitialCacheFailed (string result)
	{
		Debug.Log("Chartboost Android failed to cache interstitial: " + result);
		
		if (OnInterstitialCacheFailed != null)
			OnInterstitialCacheFailed();
	}
	
	#endregion
}

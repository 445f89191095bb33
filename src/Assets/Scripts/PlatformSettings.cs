using UnityEngine;

/// <summary>
/// The build's settings, set in the scene: the store it is for, whether it is a trial, and what can be bought.
/// </summary>
public class PlatformSettings : MonoBehaviour
{
	public Platform platform = Platform.GooglePlay;
	public bool trialVersion = false;
	public int setsInTrial = 1;
	public bool hintsPurchasable = true;
	public bool levelPacksPurchasable = true;
	public bool showUpsellSet = true;
	public string storeLinkURL = "market://details?id=com.cysalix.strata";

	private static PlatformSettings s_Instance = null;
	public static PlatformSettings Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(PlatformSettings)) as PlatformSettings;
				if (s_Instance == null)
					Debug.Log("Error: There needs to be exactly one PlatformSettings in the scene.");
			}
			return s_Instance;
		}
	}

	public static Platform Platform
	{
		get { return Instance.platform; }
	}

	public static bool IsTrialVersion
	{
		get { return Instance.trialVersion; }
	}

	// The trial plays the first sets only.
	public static bool IsLockedForTrial
	{
		get { return NavigationManager.currentSetIndex >= Instance.setsInTrial; }
	}

	public static bool AreHintsPurchasable
	{
		get { return Instance.hintsPurchasable; }
	}

	public static bool AreLevelPacksPurchasable
	{
		get { return Instance.levelPacksPurchasable; }
	}

	public static bool ShouldShowUpsellSet
	{
		get { return Instance.showUpsellSet; }
	}

	public static string StoreLinkURL
	{
		get { return Instance.storeLinkURL; }
	}

	/// <summary>
	/// Sends the player to the full version in the build's store.
	/// </summary>
	public static void Upsell()
	{
		if (Platform == Platform.NOOK)
			FortumoManager.DirectToNOOKStore(FortumoManager.EAN);
		else
			Application.OpenURL(StoreLinkURL);
	}
}

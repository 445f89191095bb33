/*
 * Reports achievements through Google Play Game Services, using an inspector table to map Game
 * Center IDs to Google IDs. When there is no network or no signed-in player, each report goes into
 * a static queue. That queue is saved as JSON in PlayerPrefs, reloaded on Start, and drained one
 * entry every five seconds by Update once achievements become available. While achievements are
 * unavailable, Update also retries sign-in on an hourly timer, limited by a persisted attempt
 * counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {
	
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable. ReportAchievement dereferences it whenever
	/// achievements are available, so an enabled instance must exist at that point.
	/// </summary>
	static AchievementManager s_instance = null;
	
	/// <summary>
	/// Static so queued reports outlive the component; it mirrors the "Queued Achievements"
	/// PlayerPrefs string, which is rewritten after every add or removal.
	/// </summary>
	static List<AchievementReport> queuedAchievements = new List<AchievementReport>();
	
	public static bool IsPlayerAuthenticated {
		get {
			return PlayGameServices.isSignedIn();
		}
	}
	
	/// <summary>
	/// Network reachability is checked first, so with no connection this is false even for a
	/// signed-in player.
	/// </summary>
	public static bool AchievementsAvailable {
		get {
			if (Application.internetReachability == NetworkReachability.NotReachable)
				return false;
			
			return PlayGameServices.isSignedIn();
		}
	}
	
	/// <summary>
	/// Inspector-edited pairs; a lookup takes the first entry whose Game Center ID matches.
	/// </summary>
	[System.Serializable]
	public class GameCenterToGoogleAchievementEntry {
		public string gameCenterID;
		public string googleID;
	}
	
	public GameCenterToGoogleAchievementEntry[] gameCenterToGoogleAchievementList;
	
	float checkConnectionTimer;
	float retrieveAchievementsTimer;
	float queueReportTimer;
	float checkConnectionFrequency = 3600f;	/// if we can't authenticate, then this is how often to attempt to reconnect
	float retrieveAchievementsFrequency = 5f;	/// if we can't sync, this is how often to retry
	float queueReportFrequency = 5f;			/// if authenticated, and we have queues, this is how often to report back
	
	/// <summary>
	/// Stored in PlayerPrefs, so the count survives restarts; nothing in this class lowers it,
	/// which caps the authenticate calls made by AttemptValidation at two in total.
	/// </summary>
	int checkConnectionAttempts {
		get {
			return PlayerPrefs.GetInt("checkConnectionAttempts", 0);
		}
		set {
			PlayerPrefs.SetInt("checkConnectionAttempts", value);
		}
	}
	
	void OnEnable()
	{
		s_instance = this;
	}
	
	void OnDisable()
	{
		s_instance = null;
	}
	
	// Use this for initialization
	void Start () {
		ReadAchievementQueue();
	}
	
	// Update is called once per frame
	void Update () {
		// The timers start at zero, so the first frame that finds the player signed out tries
		// validation at once, then waits checkConnectionFrequency (an hour) before the next try.
		if (!AchievementsAvailable) {
			checkConnectionTimer -= Time.deltaTime;
			retrieveAchievementsTimer -= Time.deltaTime;
			
			if (!IsPlayerAuthenticated && checkConnectionTimer <= 0) {
				checkConnectionTimer = checkConnectionFrequency;
				Debug.Log("Attempting Achievements Validation");
				AttemptValidation();
			}
			
			if (IsPlayerAuthenticated && retrieveAchievementsTimer <= 0) {
				retrieveAchievementsTimer = retrieveAchievementsFrequency;
			}
		}
		else { // achievements available
			// Reports go out one per queueReportFrequency: with three queued entries and the timer
			// at zero, they are sent at about 0 s, 5 s and 10 s.
			if (queuedAchievements != null && queuedAchievements.Count > 0) {
				queueReportTimer -= Time.deltaTime;
				if (queueReportTimer <= 0) {
					queueReportTimer = queueReportFrequency;
					AttemptToReportNextQueuedAchievement();
				}
			}
		}
	}
	
	string GameCenterToGoogleAchievementID(string gameCenterID) {
		// System.Array.Find returns null when nothing matches and throws if the array itself is
		// null, so the table must be assigned.
		GameCenterToGoogleAchievementEntry entry = System.Array.Find(gameCenterToGoogleAchievementList,obj => obj.gameCenterID == gameCenterID);
		if (entry == null)
			return null;
		else
			return entry.googleID;
	}
	
	void AttemptValidation () {
		if (checkConnectionAttempts < 2 && !PlayGameServices.isSignedIn()) {
			PlayGameServices.authenticate();
			checkConnectionAttempts++;
		}
	}
	
	void AttemptToReportNextQueuedAchievement()
	{
		// Rechecked because ReportAchievement would otherwise push the entry just popped back onto
		// the end of the queue.
		if (!AchievementsAvailable)
			return;
		
		// The entry is dropped from the queue and the queue saved whatever the unlock call does
		// with it.
		AchievementReport rep = queuedAchievements[0];
		queuedAchievements.RemoveAt(0);
		ReportAchievement(rep.identifier, rep.percent);
		WriteAchievementQueue();
	}
	
	static void QueueAchievement(string identifier, float percent) {
		queuedAchievements.Add(new AchievementReport(identifier, percent));
		WriteAchievementQueue();
	}
	
	/// <summary>
	/// Serializes as {"Queue":[{"identifier":..., "percent":"..."}]} with percent as a string;
	/// PlayerPrefs.Save writes it out immediately.
	/// </summary>
	static void WriteAchievementQueue()
	{
		ArrayList queueList = new ArrayList(queuedAchievements.Count);
		foreach (AchievementReport rep in queuedAchievements) {
			queueList.Add(rep.ToHashtable());
		}
		
		Hashtable repQueueHash = new Hashtable(1);
		repQueueHash.Add("Queue", queueList);
		
		PlayerPrefs.SetString("Queued Achievements", MiniJSON.jsonEncode(repQueueHash));
		PlayerPrefs.Save();
	}
	
	static void ReadAchievementQueue()
	{
		// Replaces the static list with the stored one; if the JSON does not decode to a table
		// holding a "Queue" key, the in-memory queue is left as it was.
		if (PlayerPrefs.HasKey("Queued Achievements")) {
			Hashtable repQueueHash = MiniJSON.jsonDecode(PlayerPrefs.GetString("Queued Achievements")) as Hashtable;
			if (repQueueHash == null || !repQueueHash.ContainsKey("Queue")) {
				Debug.Log("Achievement queue appears to be corrupted.");
				return;
			}
			ArrayList queueList = repQueueHash["Queue"] as ArrayList;
			queuedAchievements = new List<AchievementReport>(queueList.Count);
			foreach (Hashtable data in queueList) {
				Debug.Log("Adding New Data [ReadAchievementQueue()]");
				queuedAchievements.Add(new AchievementReport(data));
			}
		}
	}
	
	public static void ReportAchievementIfNotComplete (string identifier, float percent = 100) {
		ReportAchievement(identifier, percent);
	}
	
	/// <summary>
	/// When unavailable, the report is queued and later replayed through this method; percent
	/// travels with the queue, but the unlock call uses only the mapped ID.
	/// </summary>
	public static void ReportAchievement(string identifier, float percent = 100) {
		if (!AchievementsAvailable) {
			Debug.Log("Queueing Achievement");
			QueueAchievement(identifier, percent);
			return;
		}
		
		string googleAchievementID = s_instance.GameCenterToGoogleAchievementID(identifier);
		if (googleAchievementID != null)
			PlayGameServices.unlockAchievement(googleAchievementID, true);
		else
			Debug.LogError("Could not find an equivalent Google ID for achievement " + identifier);
	}
	
	/// <summary>
	/// Queue entry. The Hashtable constructor leaves a missing identifier null and a missing
	/// percent 0, and parses percent back from the string ToHashtable wrote.
	/// </summary>
	private class AchievementReport {
		public string identifier;
		public float percent;
		
		public AchievementReport() {}
		
		public AchievementReport(string id, float per) {
			identifier = id;
			percent = per;
		}
		
		public AchievementReport(Hashtable data) {
			if (data.ContainsKey("identifier"))
				identifier = data["identifier"] as string;
			if (data.ContainsKey("percent"))
				percent = float.Parse(data["percent"] as string);
		}
		
		public Hashtable ToHashtable() {
			Hashtable ht = new Hashtable();
			ht.Add("identifier", identifier);
			ht.Add("percent", percent.ToString());
			return ht;
		}
	}
}

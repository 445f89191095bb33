/*
 * Keeps per-set lattice progress in step with Google Play cloud state key 0, stored as
 * "setName=digits&setName=digits" with one digit per lattice. A load is requested on enable, on
 * sign-in, after each finished level and on resume. A successful load merges local PlayerPrefs
 * progress with the cloud copy by taking the higher status per lattice. If the result changed, the
 * statuses are written back into the lattices and the merged string is uploaded. A load failure
 * whose message contains "2002" uploads local progress instead, and a resume sets a flag so
 * NewCloudDataProgressReceived fires after the next merge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CloudManager : MonoBehaviour {
	
	private string rawCloudProgressStatus;
	
	private Dictionary<string,List<int> > cloudProgressDictionary = new Dictionary<string,List<int> >();
	private Dictionary<string,List<int> > localProgressDictionary = new Dictionary<string,List<int> >();
	private Dictionary<string, List<int> > mergedDictionary = new Dictionary<string, List<int> >();
	
	private string mergedDataString;
	private string previousMergedDataString;
	
	public static event System.Action				NewCloudDataProgressReceived;
	/// <summary>
	/// Set only on resume; the event is raised after MergeAndCommit even when that merge found
	/// nothing new.
	/// </summary>
	bool isWaitingForCloudUpdateAtUnPause;
	
	void OnEnable () {
		LatticeInstance.LatticeFinished += HandleLevelFinished;
		GPGManager.authenticationSucceededEvent += HandleGoogleAuthenticationSucceeded;
		GPGManager.loadCloudDataForKeySucceededEvent += HandleGoogleCloudDataRetrieved;
		GPGManager.loadCloudDataForKeyFailedEvent += HandleGoogleCloudDataFailed;
		
		BeginCloudMerge();
	}

	void OnDisable () {
		LatticeInstance.LatticeFinished -= HandleLevelFinished;
		GPGManager.authenticationSucceededEvent -= HandleGoogleAuthenticationSucceeded;
		GPGManager.loadCloudDataForKeySucceededEvent -= HandleGoogleCloudDataRetrieved;
		GPGManager.loadCloudDataForKeyFailedEvent -= HandleGoogleCloudDataFailed;
	}

	void OnApplicationPause (bool pause) {
		if (!pause && PlayGameServices.isSignedIn()) {
			isWaitingForCloudUpdateAtUnPause = true;
			PlayGameServices.loadCloudDataForKey(0, false);
		}
	}
	
	public void BeginCloudMerge () {
		if (PlayGameServices.isSignedIn()) {
			PlayGameServices.loadCloudDataForKey(0, false);
		}
	}

	void HandleGoogleAuthenticationSucceeded (string s) {
		BeginCloudMerge();
	}

	void HandleGoogleCloudDataRetrieved (int i, string s) {
		// Only state key 0 is used; loads for any other key are ignored.
		if (i == 0) {
			rawCloudProgressStatus = s;
			MergeAndCommit();
			if (isWaitingForCloudUpdateAtUnPause) {
				isWaitingForCloudUpdateAtUnPause = false;
				if (NewCloudDataProgressReceived != null)
					NewCloudDataProgressReceived();
			}
		}
	}
	
	void HandleGoogleCloudDataFailed (string s) {
		if (s.Contains("2002")) {
			FillLocalProgressDictionary();
			
			// Same encoding as the merge: each status is appended as its decimal digits, and the
			// trailing "&" is then removed.
			StringBuilder text = new StringBuilder();
			foreach(KeyValuePair<string,List<int> > kvp in localProgressDictionary)
			{
				text.Append(kvp.Key);
				text.Append("=");
				
				foreach (int c in kvp.Value) {
					text.Append(c);
				}
				
				text.Append("&");
			}
			text.Remove(text.Length-1,1);
			
			Debug.Log("No Data in Cloud.  Sending preferences now...");
			PlayGameServices.setStateData(text.ToString(), 0);
		}
	}
	
	void HandleLevelFinished(LatticeStatus status) {
		BeginCloudMerge();
	}
	
	void FillLocalProgressDictionary()
	{		
		localProgressDictionary.Clear();
		// Walks sets, waves and lattices in the same order MergeAndCommit uses when writing
		// statuses back, so list positions line up with lattices.
		foreach (Set set in SetManager.Instance.sets) {
			List<int> statusList = new List<int>();
			foreach(Wave wave in set.waves)
			{
				foreach (Lattice lattice in wave.lattices) 
				{
					statusList.Add(PlayerPrefs.GetInt(lattice.key, 0));
				}
			}
			localProgressDictionary.Add(set.setName,statusList);
		}
	}
	
	void FillCloudProgressDictionary()
	{		
		//New dictionary temporary			
		Dictionary<string,List<int> > cloudProgressDictionaryTemp = new Dictionary<string,List<int> >();
		
		// A missing or empty cloud string keeps the previous cloudProgressDictionary rather than
		// clearing it.
		if (rawCloudProgressStatus == null || rawCloudProgressStatus == string.Empty) {
			Debug.LogWarning("rawCloudProgressStatus is null or empty");
			return;
		}
		
		List<string> setsStatus = new List<string>(rawCloudProgressStatus.Split(new string[] {"&"}, System.StringSplitOptions.RemoveEmptyEntries));
	
		foreach(var set in setsStatus)
		{
			// Splits at the first "=" only; each following character is read as one digit, so a
			// status of 10 or more would not round-trip.
			string[] s = set.Split(new string[] {"="}, 2, System.StringSplitOptions.None);
			List<int> statusList = new List<int>();
			foreach(char st in s[1])
			{
				statusList.Add((int)char.GetNumericValue(st));
			}
			cloudProgressDictionaryTemp.Add(s[0], statusList);
		}
		
		//Set new dictionary
		cloudProgressDictionary = cloudProgressDictionaryTemp;
	}
	
	void FillMergedStatusDictionaryAdditively()
	{	
		// Saved before rebuilding so MergeAndCommit can tell whether this merge changed anything.
		previousMergedDataString = mergedDataString;
		//New dictionary temporary			
		Dictionary<string,List<int> > mergedDictionaryTemp = new Dictionary<string,List<int> >();
		
		/* Pull all from local dictionary that's in cloud dictionary */
		foreach (var localsetitem in localProgressDictionary) {
			if (cloudProgressDictionary.ContainsKey(localsetitem.Key) == true) {
				var cloudsetitem = cloudProgressDictionary[localsetitem.Key];
				List<int> mergedSetItem = new List<int>();
				
				// The shorter list is padded in place with Locked, which also alters the lists
				// held in the local and cloud dictionaries.
				if (cloudsetitem.Count != localsetitem.Value.Count) {
					Debug.LogError("CloudManager: Lattice count does not match in set " + localsetitem.Key + ".  Merging, the missing lattices as locked.");
					while (cloudsetitem.Count < localsetitem.Value.Count) cloudsetitem.Add((int)LatticeStatus.Locked);
					while (localsetitem.Value.Count < cloudsetitem.Count) localsetitem.Value.Add((int)LatticeStatus.Locked);
				}
				
				// The higher status wins per lattice: local [1,2,0] and cloud [2,1,0] merge to
				// [2,2,0].
				for (int i=0; i < localsetitem.Value.Count; ++i) {
					mergedSetItem.Add(Mathf.Max(cloudsetitem[i], localsetitem.Value[i]));
				}
				
				mergedDictionaryTemp.Add(localsetitem.Key, mergedSetItem);
			}
			else {
				mergedDictionaryTemp.Add(localsetitem.Key, localsetitem.Value);
			}
		}
		
		/* Pull the leftovers from Cloud dictionary (nonlocal sets */
		foreach (var cloudsetitem in cloudProgressDictionary) {
			if (localProgressDictionary.ContainsKey(cloudsetitem.Key) == false) {
				mergedDictionaryTemp.Add(cloudsetitem.Key, cloudsetitem.Value);
			}
		}
		
		//Set new dictionary
		
		StringBuilder mergedText = new StringBuilder();
		
		foreach(KeyValuePair<string,List<int> > kvp in mergedDictionaryTemp)
		{
			mergedText.Append(kvp.Key);
			mergedText.Append("=");
			
			foreach (int c in kvp.Value) {
				mergedText.Append(c);
			}
			
			mergedText.Append("&");
		}
		mergedText.Remove(mergedText.Length-1,1);
		
		mergedDictionary = mergedDictionaryTemp;
		mergedDataString = mergedText.ToString();
	}
	
	void MergeAndCommit()
	{
		FillLocalProgressDictionary();
		FillCloudProgressDictionary();
		FillMergedStatusDictionaryAdditively();
		
		// previousMergedDataString starts null, so the first merge of a session always commits;
		// later merges commit only when the string differs.
		if (mergedDataString == null || mergedDataString == previousMergedDataString) {
			return;
		}
	
		foreach(Set set in SetManager.Instance.sets)
		{			
			List<int> statusList;
			if (!mergedDictionary.TryGetValue(set.setName, out statusList))
				continue;
			
			// After padding, each merged list is at least as long as the local one for the same
			// set, so counter stays in range for sets from SetManager.
			int counter = 0;
			foreach(Wave wave in set.waves)
			{
				foreach (Lattice lattice in wave.lattices) 
				{
					lattice.UpdateStatusWithInt(statusList[counter]);
					counter++;
				}
			}
		}
		
		// Uploads whenever the merge differs from the previous one in this session, even if the
		// cloud already held that same value.
		PlayGameServices.setStateData(mergedDataString, 0);
	}
}

/*
 * Groups waves under one name with color and sound schemes and derives progress from their
 * lattices. GetWavesStatus unlocks each wave only once the previous wave is fully completed, and
 * GetSetStatus condenses those per-wave results into one status. Both methods first check a
 * purchase flag stored in PlayerPrefs under setName + "Purchased".
 */
using UnityEngine;

public class Set : ScriptableObject
{
	// Public Members
	public string setName;
	public ColorScheme colorScheme;
	public SoundScheme soundScheme;
	public Wave[] waves;
	public bool deployed;
	public SetStatus defaultStatus;

	public SetStatus GetSetStatus()
	{
		// A purchasable set that has not been bought reports Purchasable before any wave is
		// examined.
		if(defaultStatus == SetStatus.Purchasable)
			if(PlayerPrefs.GetInt(setName + "Purchased", 0) == 0)
				return SetStatus.Purchasable;

		WaveStatus[] allWaveStatuses = GetWavesStatus();
		int totalWaveCount = waves.Length;
		int perfectCount = 0, completeCount = 0;
		for(int i = 0; i < allWaveStatuses.Length; ++i)
		{
			// Any locked or unlocked wave ends the scan as Unlocked, and perfected waves count
			// toward both totals. For example, three waves that are Perfected, Completed and
			// Perfected give perfectCount 2 and completeCount 3, so the set is Completed.
			switch(allWaveStatuses[i])
			{
			case WaveStatus.Locked:
			case WaveStatus.Unlocked:
				return SetStatus.Unlocked;
			case WaveStatus.Perfected:
				perfectCount++;
				completeCount++;
				break;
			case WaveStatus.Completed:
				completeCount++;
				break;
			}
		}

		// A set with no waves matches both zero counts and reads as Perfected.
		if(totalWaveCount == perfectCount)
			return SetStatus.Perfected;
		if(totalWaveCount == completeCount)
			return SetStatus.Completed;
		return SetStatus.Unlocked;
	}

	public int GetLatticeCountByStatus(LatticeStatus status)
	{
		int count = 0;
		foreach(Wave wave in waves)
			count += wave.GetLatticeCountByStatus(status);

		return count;
	}

	public bool AllCompleted
	{
		get {
			foreach(Wave wave in waves)
				if(!wave.AllCompleted)
					return false;

			return true;
		}
	}

	public bool AllPerfect
	{
		get {
			foreach(Wave wave in waves)
				if(!wave.AllPerfect)
					return false;

			return true;
		}
	}
	 
	public WaveStatus[] GetWavesStatus()
	{
		WaveStatus[] statuses = new WaveStatus[waves.Length];

		// Cheat mode reports every wave as Unlocked, so GetSetStatus then returns Unlocked unless
		// its purchase check returned first.
		if(CheatInput.cheatModeActive)
		{
			for(int i = 0; i < waves.Length; ++i)
				statuses[i] = WaveStatus.Unlocked;
			return statuses;
		}

		if(defaultStatus == SetStatus.Purchasable)
			if(PlayerPrefs.GetInt(setName + "Purchased", 0) == 0)
			{
				for(int i = 0; i < statuses.Length; ++i)
					statuses[i] = WaveStatus.Locked;
				return statuses;
			}

		for(int i = 0; i < waves.Length; ++i)
		{
			{
				// The first wave is never locked here; each later wave stays locked until every
				// lattice of the wave before it is completed or perfected. Perfection is tested
				// before completion because a perfected wave is also complete.
				if(i > 0 && !waves[i-1].AllCompleted)
					statuses[i] = WaveStatus.Locked;
				else if(waves[i].AllPerfect)
					statuses[i] = WaveStatus.Perfected;
				else if(waves[i].AllCompleted)
					statuses[i] = WaveStatus.Completed;
				else
					statuses[i] = WaveStatus.Unlocked;
			}
		}
		
		return statuses;
	}

	public bool AllPurchased
	{
		get {
			foreach(Wave wave in waves)
				if(!wave.AllPurchased)
					return false;

			return true;
		}
	}
}

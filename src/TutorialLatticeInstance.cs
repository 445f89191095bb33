/*
 * A LatticeInstance subclass holding a private reference to another LatticeInstance.
 */
using UnityEngine;

public class TutorialLatticeInstance : LatticeInstance {
	
	private LatticeInstance realLatticeInstance;
	
	private void Start() {
		
	}
	
}

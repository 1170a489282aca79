using UnityEngine;

public class LevelManager : MonoBehaviour {
	public bool space = false;
	public GameObject moto;
	public RagDollHelp ragDoll;

	// The jump zone sets space on entry and clears it on exit; Mecka poses the rider from it.
	public void jump () {
		space = true;
	}

	public void jumpnot () {
		space = false;
	}

	// Hands the bike to the ragdoll, which then pushes rig_one along with it.
	public void ragdoll () {
		ragDoll.car = moto;
	}
}

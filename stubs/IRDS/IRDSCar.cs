// Stand-in for the IRDS vehicle physics and driving AI, which can't be had here: it simulates
// nothing, and only holds the car's state as a scene or a test sets it.
using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour {
	public IRDSWheel[] U;
	public float aA;
	public bool activateNitro;
	public bool activatePoliceSiren;
	public bool grassSound;
	public bool gravelSound;
	public float carSpeed;
	public float topSpeed;
	public float slipVelo;
	public float brakeInput;
	public bool onGround;
	public float lastShiftTime;

	public float GetCarSpeed () {
		return carSpeed;
	}

	public float GetTopSpeed () {
		return topSpeed;
	}

	public float GetSlipVelo () {
		return slipVelo;
	}

	public float GetBrakeInput () {
		return brakeInput;
	}

	public bool GetOnGround () {
		return onGround;
	}

	public float GetLastShiftTime () {
		return lastShiftTime;
	}
}



public class IRDSDrivetrain : MonoBehaviour {
	public float Cs, ca, CR, Cq, Cy, CU, cB, CV, cD;
	public bool startEngine;
}



public class IRDSWheel : MonoBehaviour {
	public float Fx, Fy, compresionRatio;
	public float compression;
	public float normalForce;
	public WheelHit hit;

	public float GetCompression () {
		return compression;
	}

	public float GetNormalForce () {
		return normalForce;
	}

	public WheelHit GetHit () {
		return hit;
	}
}

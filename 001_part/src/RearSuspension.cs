/*
 * Each frame this object is tilted about its local x axis between minAngle and maxAngle, following
 * rear-wheel compression divided by 2.5 (Lerp clamps the result).
 */
using UnityEngine;

public class RearSuspension : MonoBehaviour {
	public IRDSWheel rearWheel;
	public float minAngle,maxAngle;
	private Transform myTransform;
	
	void Start () {
		myTransform = transform;
	}
	
	void Update () {
		myTransform.localEulerAngles = new Vector3(Mathf.Lerp(minAngle,maxAngle,rearWheel.GetCompression()/2.5f),0,0);
	}
}

/*
 * At start it gathers all child rigidbodies. While car is set, each frame it pushes rig_one with
 * the car's velocity plus Force, each shrunk by a frame-scaled lerp factor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class RagDollHelp : MonoBehaviour {
	public List<Rigidbody> rig;
	public GameObject car;
	public float lerp;
	public Vector3 Force;
	public Rigidbody rig_one;
	// Use this for initialization
	void Start () {
		rig = gameObject.GetComponentsInChildren<Rigidbody>().ToList();
	}
	
	// Update is called once per frame
	void Update () {
		if (car != null){
			// Lerp toward zero gives v*(1-t), clamped. At deltaTime 0.02 and lerp 10, t is 0.2, so
			// 80% of the velocity is used and 90% of Force (t/2).
			Vector3 speed =  Vector3.Lerp(car.rigidbody.velocity,Vector3.zero,Time.deltaTime *lerp);
			Vector3 force =   Vector3.Lerp( Force,Vector3.zero,Time.deltaTime *lerp / 2);
			rig_one.rigidbody.AddForce(speed + force);
		}
	}
}

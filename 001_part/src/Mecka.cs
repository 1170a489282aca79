/*
 * Each frame the legacy Animation crossfades between a jump pose and a base pose, following the
 * LevelManager's space flag. In the IK pass, when a body transform is assigned, the Animator body
 * is pinned to it, the head aims at the look object, and the feet and hands are pulled toward
 * their target transforms. Each pull uses its own position and rotation weights. Start has to find
 * the Animator and the LevelManager before Update reads level.space.
 */
using UnityEngine;


[RequireComponent(typeof(Animator))]
public class Mecka : MonoBehaviour {
	
	private Animator animator;

	public Transform leftFootObj = null;
	public float leftFootPositionWeight = 0.0f;
	public float leftFootRotationWeight = 0.0f;

	public Transform rightFootObj = null;
	public float rightFootPositionWeight = 0.0f;
	public float rightFootRotationWeight = 0.0f;
	
	public Transform leftHandObj = null;
	public float leftHandPositionWeight = 0.0f;
	public float leftHandRotationWeight = 0.0f;
	
	public Transform rightHandObj = null;
	public float rightHandPositionWeight = 0.0f;
	public float rightHandRotationWeight = 0.0f;

	public	bool  bodytrue = false;
	public	Transform  body ;
	public	float rotationx;
	public Rigidbody moto;
	public Animation ani;
	public LevelManager level;
	public GameObject look;
	void Start () {
		animator = GetComponent<Animator>();
		// Update reads level.space every frame, so this lookup by object name has to succeed here.
		level = GameObject.Find("LevelManager").GetComponent<LevelManager>();
	
	}
	
	// Update is called once per frame
	void Update () {
		if (level.space){
			// Each call restarts a 0.1 second crossfade toward the chosen pose. Calling it again
			// while that pose is already playing keeps it playing.
			ani.CrossFade("pose_jump", 0.1f);
		}
		else{
			ani.CrossFade("pose_base", 0.1f);
		}

	}

	void OnAnimatorIK(int Layer) {
		// A Transform tests false when it is unassigned or destroyed, so all IK overrides are
		// skipped until body is set.
		if(body){	
		animator.bodyPosition = body.position;
	    animator.bodyRotation = body.rotation;

    	animator.SetLookAtPosition(look.transform.position);
    	// The head and eyes turn fully toward the target, the torso does not turn (body weight 0),
    	// and a clamp of 0.5 limits how far the look can turn.
    	animator.SetLookAtWeight(1, 0, 1, 1, .5f);
    	
    	
		// A weight of 0 keeps the animated pose and 1 snaps the goal onto its target. The target's
		// position and rotation are read even at weight 0, so each of the four target transforms
		// must be assigned.
		animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot,leftFootPositionWeight);
		animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot,leftFootRotationWeight);
		animator.SetIKPosition(AvatarIKGoal.LeftFoot,leftFootObj.position);
		animator.SetIKRotation(AvatarIKGoal.LeftFoot,leftFootObj.rotation);

		animator.SetIKPositionWeight(AvatarIKGoal.RightFoot,rightFootPositionWeight);
		animator.SetIKRotationWeight(AvatarIKGoal.RightFoot,rightFootRotationWeight);
		animator.SetIKPosition(AvatarIKGoal.RightFoot,rightFootObj.position);
		animator.SetIKRotation(AvatarIKGoal.RightFoot,rightFootObj.rotation);

		
		animator.SetIKPositionWeight(AvatarIKGoal.LeftHand,leftHandPositionWeight);
		animator.SetIKRotationWeight(AvatarIKGoal.LeftHand,leftHandRotationWeight);
		animator.SetIKPosition(AvatarIKGoal.LeftHand,leftHandObj.position);
		animator.SetIKRotation(AvatarIKGoal.LeftHand,leftHandObj.rotation);

		animator.SetIKPositionWeight(AvatarIKGoal.RightHand,rightHandPositionWeight);
		animator.SetIKRotationWeight(AvatarIKGoal.RightHand,rightHandRotationWeight);
		animator.SetIKPosition(AvatarIKGoal.RightHand,rightHandObj.position);
		animator.SetIKRotation(AvatarIKGoal.RightHand,rightHandObj.rotation);
		
		}
	}
}

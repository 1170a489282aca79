/*
 * Five seconds after the scene starts, any trigger entry calls ragdoll on the LevelManager. Update
 * keeps looking up that manager by object name until it is found, and triggers are ignored until
 * then.
 */
using UnityEngine;
using System.Collections;

public class Crash : MonoBehaviour {
    public LevelManager lvl;
    public bool ready = false;
    // Use this for initialization
    IEnumerator Start() {
        yield return new WaitForSeconds(5);
        ready = true;
    }

    // Update is called once per frame
    void Update() {
        if (lvl == null) {
            lvl = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        }
    }
    void OnTriggerEnter(Collider other) {
        if (ready && lvl != null) {
            lvl.ragdoll();
        }
    }
}

using UnityEngine;

public class jump : MonoBehaviour {
    public LevelManager lvl;
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if (lvl == null) {
            lvl = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        }

    }
    /// <summary>
    /// Any collider entering starts a jump and leaving ends it; unlike crashes, there is no start
    /// delay.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (lvl != null) {
            lvl.jump();
        }
    }
    void OnTriggerExit(Collider other) {
        if (lvl != null) {
            lvl.jumpnot();
        }
    }
}

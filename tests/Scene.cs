using UnityEngine;
using Xunit;

// The engine's statics are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene, at time 0 with no button held.
public abstract class Scene {
	protected Scene () {
		foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>()) {
			Object.Destroy(gameObject);
		}
		Time.time = 0;
		Time.deltaTime = 0;
		Time.timeScale = 1;
		Input.held.Clear();
		Input.pressed.Clear();
		Input.released.Clear();
	}

	protected static GameObject Child (string name, Transform parent, Vector3 localPosition) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		return child;
	}
}

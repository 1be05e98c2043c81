using UnityEngine;

/// <summary>
/// Empty component; it holds no fade logic.
/// </summary>
public class ScreenFader : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

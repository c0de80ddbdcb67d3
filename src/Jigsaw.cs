using UnityEngine;

/// <summary>
/// Contains no behaviour yet.
/// </summary>
public class Jigsaw : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

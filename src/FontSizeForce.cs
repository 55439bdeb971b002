using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour; the empty Start and Update do nothing each frame.
/// </summary>
public class FontSizeForce : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

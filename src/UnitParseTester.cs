using UnityEngine;

/// <summary>
/// This component has no fields and an empty Start method.
/// </summary>
public class UnitParseTester : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}

/*
 * Component whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class RateWindowMain : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update () {
	
	}
}

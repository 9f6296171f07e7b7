/*
 * Declares the settings of a tutorial arrow: a target name, whether that target is GUI, two
 * cameras, an offset, a delay and a place-once flag; Awake has an empty body.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
	#region Fields

	public string TargetName;
	private bool _isActive;
	private bool _initialized;
	private GameObject _target;
	public bool TargetIsGUI;
	private Camera _GUICamera;
	private Camera _gameCamera;
	[SerializeField]
	private bool _positionateOnce = false;
	[SerializeField]
	private Vector3 _offsets = Vector3.zero;
	[SerializeField] private float _delay = 0;

	#endregion

	#region Base

	void Awake()
	{
	}

	#endregion
}

using UnityEngine;

/// <summary>
/// Alows tutorials to find game object which represent data from this script.
/// </summary>
public class TutorialObject : MonoBehaviour
{
	public string SearchName;
	public PointerType SpecialType;
	private string _prefix;
	[SerializeField]
	private int _skipFrame = 0;

	public enum PointerType
	{
		Simple,
		UnitAvatar,
		UnitController,
		UnitHire,
		Building
	}
}

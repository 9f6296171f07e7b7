using UnityEngine;

/// <summary>
/// Ring shown while the player holds a finger on a unit in battle.
/// </summary>
public class LongPressIndicator : MonoBehaviour
{
	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
	}
}

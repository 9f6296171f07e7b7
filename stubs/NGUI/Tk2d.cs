// Stands in for 2D Toolkit's sprite and UI clock (tk2dSprite, tk2dUITime): the sprite keeps its name, colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public string CurrentSpriteName { get; private set; }

	public void SetSprite(string spriteName)
	{
		CurrentSpriteName = spriteName;
	}
}

public static class tk2dUITime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

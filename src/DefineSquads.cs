/*
 * Define copies MainSprite's name into a static field shared by all instances.
 */
using UnityEngine;

public class DefineSquads : MonoBehaviour 
{
	public UISprite MainSprite;
	public static string spritename=string.Empty;

	public void Define()
	{
		spritename = MainSprite.spriteName;
	}
}

using UnityEngine;

/// <summary>
/// Asks the player on the map to rate the game.
/// </summary>
public class RateWindowNGUI : BaseInterface
{
	[SerializeField] private string _url = "market://details?id=com.talnelio.metro2033wars";

	public void OnRateClick()
	{
		PlayerPrefs.SetInt("game_rated", 1);
		Application.OpenURL(_url);
		OnButtonBackPush();
	}
}

/*
 * Switches the help map between three mutually exclusive content pages, and each switch scrolls
 * the shared view back to its start. Awake opens the General page and hides the resource tab for
 * premium builds, and Initialize reruns that same setup.
 */
using UnityEngine;

public class GlobalHelpMapUI : MonoBehaviour
{
	public GameObject GeneralGo;

	public GameObject StationsGo;

	public GameObject BattleInterfaceGo;

	public GameObject ResourceTab;

	public UIGrid GeneralGoGrid;

	private void Awake()
	{
		if (Constants.IsPremium)
		{
			this.ResourceTab.SetActive(false);
			// Reposition rearranges the grid so the remaining tabs close the gap left by the
			// hidden resource tab.
			this.GeneralGoGrid.Reposition();
		}
		this.GeneralGo.SetActive(true);
		this.StationsGo.SetActive(false);
		this.BattleInterfaceGo.SetActive(false);
		// GetComponentInChildren returns the first match found, so one scroll view and one scroll
		// bar serve all three pages.
		base.GetComponentInChildren<UIScrollView>().ResetPosition();
		base.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	public void OnGeneralClick()
	{
		this.GeneralGo.SetActive(true);
		this.StationsGo.SetActive(false);
		this.BattleInterfaceGo.SetActive(false);
		base.GetComponentInChildren<UIScrollView>().ResetPosition();
		base.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	public void OnStationsClick()
	{
		this.GeneralGo.SetActive(false);
		this.BattleInterfaceGo.SetActive(false);
		this.StationsGo.SetActive(true);
		base.GetComponentInChildren<UIScrollView>().ResetPosition();
		base.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	public void OnBattleInterfaceClick()
	{
		this.GeneralGo.SetActive(false);
		this.StationsGo.SetActive(false);
		this.BattleInterfaceGo.SetActive(true);
		base.GetComponentInChildren<UIScrollView>().ResetPosition();
		base.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	public void Initialize()
	{
		this.Awake();
	}
}

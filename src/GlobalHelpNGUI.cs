using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Help on the map: its pages, one shown at a time.
/// </summary>
public class GlobalHelpNGUI : BaseInterface
{
	[SerializeField] private List<GameObject> _pages;

	public void Initialize()
	{
		ShowPage(0);
	}

	public void ShowPage(int index)
	{
		for (int i = 0; i < _pages.Count; i++)
		{
			_pages[i].SetActive(i == index);
		}
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.OnBigWindowClose();
		base.OnButtonBackPush();
	}
}

/*
 * Squad selection button that tints its icon by formation state and raises OnSelected on press
 * unless already selected.
 */
using System;
using UnityEngine;

public class UISquadSelectionButton : MonoBehaviour
{
	public event Action<UISquadSelectionButton> OnSelected;

	public Squad Squad { get; private set; }

	public bool SquadFormed
	{
		set
		{
			var color = Color.white;
			// Unformed squads show a white icon at 70 percent opacity.
			color.a = value ? 1 : 0.7f;
			_icon.color = color;
		}
	}

	public bool Selected { get; private set; }

	[SerializeField]
	private UISprite _icon;

	[SerializeField]
	private UISprite _selector;

	public void Initialize(Squad squad)
	{
		
	}

	public void OnPressed()
	{
		if (!Selected && OnSelected != null)
		{
			OnSelected(this);
		}
	}
}

/*
 * A squad entry in a list whose toggles under one parent form selection groups. Selecting one
 * clears the others in the same group, updates every mark and raises OnSelected, and a click
 * always selects. Initialize fills the icon, name and unit count from the squad.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI._2D.NGUI.Scripts.Scripts
{
	/// <summary>
	/// Squad in a list of squads; one toggle of a selection group is selected at a time.
	/// </summary>
	public class SquadToggle : MonoBehaviour
	{
		[SerializeField] private SquadIcon _icon;
		[SerializeField] private UILabel _name;
		[SerializeField] private UILabel _unitCount;
		[SerializeField] private GameObject _selectedMark;

		private bool _selected;

		public event Action<SquadToggle> OnSelected;

		public int SelectionGroup { get; set; }

		public Squad Squad { get; private set; }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (value)
				{
					// Searches every SquadToggle under the parent, including nested ones, and
					// clears only those in the same group other than this one; the cleared toggles
					// raise no event.
					foreach (var other in transform.parent.GetComponentsInChildren<SquadToggle>().Where(x => x != this && x.SelectionGroup == SelectionGroup))
					{
						other._selected = false;
						other.ToggleChanged();
					}
				}
				_selected = value;
				ToggleChanged();
				// Only a selection raises the event; setting false is silent.
				if (value && OnSelected != null)
				{
					OnSelected(this);
				}
			}
		}

		public void Initialize(Squad squad)
		{
			Squad = squad;
			_icon.Initialize(squad);
			// Human squads show their own name, and other squads show their faction's name.
			string key = squad.Player.IsHuman ? GlobalSettings.CreateSquadNameKey(squad.SquadName) : GlobalSettings.CreateFactionNameKey(squad.Player.Faction);
			_name.text = GlobalSettings.Localization.LocalizeString(key);
			_unitCount.text = squad.Units.Count.ToString();
		}

		public void OnClick()
		{
			Selected = true;
		}

		public void ToggleChanged()
		{
			_selectedMark.SetActive(_selected);
		}
	}
}

/*
 * Builds a tab list from a unit's abilities and routes tab selection to a detail view. Initialize
 * keeps visible abilities that have a non-movement primary effect, are summons or are auras. It
 * puts raw ones before non-raw ones, each group ordered by behaviour, clones one toggle per
 * ability into the table and checks the first toggle. OnToggleSelected then pushes the chosen
 * ability to the view.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TavUnitAbilities : MonoBehaviour 
{
	[SerializeField]
	private UITable _abilitiesTable;
	[SerializeField]
	private TabAbilityToggle _toggleOriginal;
	[SerializeField]
	private UIAbilityView _abilityView;

	public void Initialize(UnitData arg)
	{
		List<UIAbilityInfo> abilities =  arg.Abilities.Where(x => x != null).Select(item => new UIAbilityInfo(item, 0)).ToList();


		// Since && binds tighter than ||, the PrimaryEffect null check guards only the movement
		// test, so summons and auras pass without a primary effect.
		List<UIAbilityInfo> filtered = abilities.Where(x =>
				x != null
				&& x.Ability.OriginalData != null
				&& x.Ability.OriginalData.IsVisible
				&& (x.Ability.PrimaryEffect != null
					&& x.Ability.PrimaryEffect.Characteristic != CharacteristicType.Movement
					|| x.Ability.OriginalData.Behaviour == AbilityBehavior.Summon
		           	|| x.Ability.OriginalData.Type == AbilityData.UsageType.Aura)
				).ToList();

		List<UIAbilityInfo> raw = filtered.Where(x => x.Ability.Raw).OrderBy(x =>x.Ability.OriginalData.Behaviour).ToList();
		List<UIAbilityInfo> unraw = filtered.Where(x => !x.Ability.Raw).OrderBy(x =>x.Ability.OriginalData.Behaviour).ToList();

		abilities = raw;
		abilities.AddRange(unraw);

		bool selectOnce = false;

		foreach (var ability in abilities)
		{
			GameObject instance = NGUITools.AddChild(_abilitiesTable.gameObject, _toggleOriginal.gameObject);
			TabAbilityToggle item = instance.GetComponent<TabAbilityToggle>();
			item.Initialize(ability);

			item.OnSelected += OnToggleSelected;
			// Only the first toggle is checked; an empty list leaves none selected.
			if(!selectOnce)
			{
				item.GetComponent<UIToggle>().value = true;
			}
			selectOnce = true;
		}



		_abilitiesTable.Reposition();
	}

	public void OnToggleSelected(TabAbilityToggle toggle)
	{
		_abilityView.PushContext(toggle.Ability.Ability);

	}
}

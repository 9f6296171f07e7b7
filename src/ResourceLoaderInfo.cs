/*
 * Holds model and texture names together with an ability list expanded to include every ability
 * reachable through secondary effect bindings, then reduced to one entry per SystemName. The
 * constructor walks each given ability recursively into a temporary list and appends that list. It
 * then rebuilds the list, keeping the first occurrence of each SystemName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ResourceLoaderInfo
{
    /// <summary>
    /// Used twice: first to collect linked abilities, then to hold the deduplicated result.
    /// </summary>
    private List<AbilityData> _tempAbilityList = new List<AbilityData>();

    public ResourceLoaderInfo(string model, string texture, List<AbilityData> abilityDatas)
    {
        Models = model;
        Textures = texture;
        // Abilitys is the caller's list at this point, so the AddRange below also appends to that
        // list.
        Abilitys = abilityDatas;

        foreach (AbilityData abilityData in abilityDatas)
        {
            LoadConnectedAbbilities(abilityData);
        }

        Abilitys.AddRange(_tempAbilityList);
        _tempAbilityList = new List<AbilityData>();

        foreach (AbilityData abilityData in Abilitys)
        {
            if (_tempAbilityList.FirstOrDefault(x => x.SystemName == abilityData.SystemName) == null)
            {
                _tempAbilityList.Add(abilityData);
            }
        }

        Abilitys = _tempAbilityList;
    }

    public string Models { get; private set; }
    public string Textures { get; private set; }
    public List<AbilityData> Abilitys { get; private set; }

    private AbilityData GetAbility(string sysName)
    {
        return GameCore.DataBase.Abilities[sysName];
    }

    private void LoadConnectedAbbilities(AbilityData abilityData)
    {
        if (abilityData.SecondaryEffects == null || abilityData.SecondaryEffects.Count <= 0) return;
        foreach (List<AbilityBinding> bindings in abilityData.SecondaryEffects)
        {
            foreach (AbilityBinding binding in bindings)
            {
                AbilityData data = GetAbility(binding.EffectSystemName);
                // Skipping abilities already collected stops endless recursion when abilities link
                // back to each other. Abilities from the input list are not checked here, so they
                // can be added again and are removed by the later pass.
                if (data == null || _tempAbilityList.Any(x => x.SystemName == data.SystemName))
                {
                    continue;
                }
                _tempAbilityList.Add(data);
                LoadConnectedAbbilities(data);
            }
        }
    }
}

/*
 * Wraps an AbilityData asset for a single level and owner, resolving every per-level value through
 * Extract(Level). The constructor clamps the level, builds the picker lists from the data, then
 * binds the owner to every self-targeted runtime picker, so that order must hold. Callers later
 * feed context values and other units into the same picker lists through the Pass methods. The
 * numeric properties are computed on each access rather than cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AbilityInfo
{
    public AbilityInfo(AbilityData data, UnitData owner, int level = 1)
    {
        OriginalData = data;
        // Level is stored zero-based after clamping to 1..Levels, e.g. level 5 with 3 levels gives
        // index 2, and level 0 gives index 0.
        Level = Mathf.Clamp(level, 1, OriginalData.Levels) - 1;
        // Must run before PassRuntimeParameters, which iterates _runtimePickers and would fail on
        // a null list.
        SetupParameters();
        Owner = owner;
        PassRuntimeParameters(Owner, RuntimeValuePicker.RuntimePickerTargetType.Self);
    }

    public int Level { get; private set; }
    public AbilityData OriginalData { get; private set; }

    public UnitData Owner { get; private set; }

    /// <summary>
    /// The cast to int truncates any fractional extracted value, e.g. 2.7 becomes 2; the other
    /// integer properties below behave the same way.
    /// </summary>
    public int Shots { get { return (int)OriginalData.Shots.Extract(Level).Value; } }

    public int Accuracy { get { return (int)(OriginalData.Accuracy.Extract(Level)).Value; } }

    public int AccuracyFading { get { return (int)(OriginalData.AccuracyFading.Extract(Level)).Value; } }

    public int Charges { get { return (int)OriginalData.Charges.Extract(Level).Value; } }

    public int Recharge { get { return (int)OriginalData.Recharge.Extract(Level).Value; } }

    public int PreCharge { get { return (int)OriginalData.PreCharge.Extract(Level).Value; } }

    public int Range { get { return (int)OriginalData.Range.Extract(Level).Value; } }

    public bool IsAura { get; set; }

    public int TriggerChances { get { return (int)OriginalData.TrigerChances.Extract(Level).Value; } }

    public string Icon { get { return OriginalData.Icon.Extract(Level); } }

    public string VisualHit { get { return OriginalData.VisualHit.Extract(Level); } }

    public string VisualShoot { get { return OriginalData.VisualShoot.Extract(Level); } }

    public string VisualTrace { get { return OriginalData.VisualTrace.Extract(Level); } }
    public string Projectiles { get { return OriginalData.Projectiles.Extract(Level); } }
    public string AuraEffects { get { return OriginalData.AuraEffects.Extract(Level); } }
    public string HitIcon { get { return OriginalData.HitIcon.Extract(Level); } }

    public SpawnObjectData SpawnObjects { get { return OriginalData.SpawnObjects.Extract(Level); } }

    public bool Raw { get; set; }

    public UnitSounds VoiceSound { get; set; }

    private List<ParameterValuePicker> _parametrizedPickers;

    private List<RuntimeValuePicker> _runtimePickers;
    
    public EffectData PrimaryEffect { get { return OriginalData.PrimaryEffect.Extract(Level); } }

    public List<AbilityBinding> SecondaryEffects { get { return OriginalData.SecondaryEffects.Extract(Level); } }

    public ConditionDefinition Condition { get { return OriginalData.Condition.Extract(Level); } }

    /// <summary>
    /// Falls back to the last listed animation when the level index exceeds the list, e.g. two
    /// entries at Level 3 yields entry 1; an empty or null list yields None.
    /// </summary>
    public UnitAnimationType ActionAnimation
    {
        get
        {
            if (OriginalData.ActionAnimation == null || OriginalData.ActionAnimation.Count < 1)
                return UnitAnimationType.None;

            UnitAnimationType animation = (OriginalData.ActionAnimation.Count() > Level)
                ? OriginalData.ActionAnimation[Level]
                : OriginalData.ActionAnimation[OriginalData.ActionAnimation.Count - 1];

            return animation;
        }
    }

    private void SetupParameters()
    {
        _parametrizedPickers = new List<ParameterValuePicker>();
        _runtimePickers = new List<RuntimeValuePicker>();
        // ExtractParameters fills both lists from the ability data; pickers are later matched by
        // Index, Type and Target.
        OriginalData.ExtractParameters(_parametrizedPickers, _runtimePickers);
        foreach (var runtimePicker in _runtimePickers)
        {
            // Runtime pickers are flagged according to whether the ability is used as an affector.
            runtimePicker.IsInAffector = OriginalData.Type == AbilityData.UsageType.Affector;
        }
    }

    public void PassContextParameter(ValuePicker parameter, ParameterValuePicker.ParameterType type)
    {
        PassContextParameters(new List<ValuePicker> { parameter }, type);
    }

    /// <summary>
    /// Each list position i feeds the pickers whose one-based Index is i + 1 and whose Type
    /// matches, so parameters[0] goes to Index 1; several pickers sharing an index all receive the
    /// same value.
    /// </summary>
    public void PassContextParameters(List<ValuePicker> parameters, ParameterValuePicker.ParameterType type)
    {
        for (int i = 0; i < parameters.Count; i++)
        {
            // The loop variable is copied into a local that the Where lambda captures.
            int index = i;
            foreach (
                var pickerParameter in
                    _parametrizedPickers.Where(x => x.Index == index + 1 && x.Type == type))
            {
                pickerParameter.ValuePicker = parameters[i];
            }
        }
    }

    /// <summary>
    /// Binds the unit to every runtime picker whose Target matches; pickers with other targets keep
    /// their previous unit.
    /// </summary>
    public void PassRuntimeParameters(UnitData unit, RuntimeValuePicker.RuntimePickerTargetType target)
    {
        foreach (
            var pickerParameter in
                _runtimePickers.Where(x => x.Target == target))
        {
            pickerParameter.Unit = unit;
        }
    }
    
    public bool CheckCondition()
    {
        // An ability with no condition always passes.
        return Condition == null || Condition.Check();
    }
}

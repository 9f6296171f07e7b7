using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;

public class AbilityData : ParameterContainer
{
    public string SystemName { get; set; }
    public string LocalizationKey { get; set; }
    public int Levels { get; set; }

    public bool IsMeele { get; set; }
    
    public bool IsVisible { get; set; }
    /// <summary>
    /// Таип применения - вручную, аура, или аффектор
    /// </summary>
    public UsageType Type { get; set; }
    /// <summary>
    /// Цель - свойсивенник, свой, противник
    /// </summary>
    public TargetType Target { get; set; }
    public Source DamageSource { get; set; }
    public List<EffectData> PrimaryEffect { get; set; }
    public List<ValuePicker> Shots { get; set; }
    /// <summary>
    /// Точность
    /// </summary>
    public List<ValuePicker> Accuracy { get; set; }
    /// <summary>
    /// Акураси от местанахождения цели
    /// </summary>
    public List<ValuePicker> AccuracyFading { get; set; }
    public List<ValuePicker> Charges { get; set; }
    /// <summary>
    /// Как часто восстанавливаются заряды
    /// </summary>
    public List<ValuePicker> Recharge { get; set; }
    /// <summary>
    /// На сколько задерживаются перезарядки/промилы при новой перезарядки
    /// </summary>
    public List<ValuePicker> PreCharge { get; set; }
    /// <summary>
    /// На какую дальность он бьет
    /// </summary>
    public List<ValuePicker> Range { get; set; }
    /// <summary>
    /// Шанс того, что он срабатывает если - условие в AbilityBinding
    /// </summary>
    public List<ValuePicker> TrigerChances { get; set; }
    public List<List<AbilityBinding>> SecondaryEffects { get; set; }
    /// <summary>
    /// Установка условий
    /// </summary>
    public List<ConditionDefinition> Condition { get; set; }
    /// <summary>
    /// Иконка в списке способностей
    /// </summary>
    public List<string> Icon { get; set; }
    public List<string> VisualHit { get; set; }
    /// <summary>
    /// Визуал выстрела
    /// </summary>
    public List<string> VisualShoot { get; set; }
    /// <summary>
    /// Визуал трассы
    /// </summary>
    public List<string> VisualTrace { get; set; }
    /// <summary>
    /// Характеристика самого выстрела
    /// </summary>
    public List<string> Projectiles { get; set; }
    /// <summary>
    /// Эффект ауры
    /// </summary>
    public List<string> AuraEffects { get; set; }
    /// <summary>
    /// Иконка на сучестве при срабатывании тригера
    /// </summary>
    public List<string> HitIcon { get; set; }
    /// <summary>
    ///  Анимационное наполнение. Обычно триггернул - нам нужно отобразить анимацию, так вотэто оно дляэтого
    /// </summary>
    public List<UnitAnimationType> ActionAnimation { get; set; }
    /// <summary>
    /// Спавнящиеся юниты, чаще всего для ручных применений которые вызывают юнитов
    /// </summary>
    public List<SpawnObjectData> SpawnObjects { get; set; }
    /// <summary>
    /// вызывает ли способность перемещения
    /// </summary>
    public bool MoveToSpawn { get; set; }
    /// <summary>
    /// Звуковое наполнение
    /// </summary>
    public string Sound { get; set; }
    /// <summary>
    /// При каждом выстреле или один раз
    /// </summary>
    public SoundPlayType SoundPlay { get; set; }
    /// <summary>
    /// При срабатывании или при попадании
    /// </summary>
    public SoundTime SoundTimeType { get; set; }

    public AbilityBehavior Behaviour { get; set; }

    /// <summary>
    /// Only Manual, Aura and Affector get their own branches in Visual. Every other value is
    /// treated as a trigger there.
    /// </summary>
    public enum UsageType
    {
        Manual,
        Aura,
        Affector,
        OnTurnStarted,
        OnTurnEnded,
        OnBecomeActive,
        OnBecomeInactive,
        OnDamageRecieved,
        OnDamageDealt,
        OnMoved,
        OnDeath,
        OnCoverEntered,
        OnCoverExited,
        OnBattleStarted,
        /// <summary>
        /// Это юнит, не учитывается и не применяется. Только для для MovementAbilityData
        /// </summary>
        Movement,
        /// <summary>
        /// Alias with the same underlying value as Manual. Any switch or comparison on Manual also
        /// matches Bullet, and the two cannot be told apart at runtime.
        /// </summary>
        Bullet = Manual
    }

    public enum TargetType
    {
        Enemy,
        Friend,
        Self,
        Initiator,
        Spawn
    }

    public enum SoundPlayType
    {
        Single,
        PerShot
    }
    
    public enum SoundTime
    {
        Use,
        OnHit,
        /// <summary>
        /// Alias of Use with the same value, so code that checks Use also matches OnStart.
        /// </summary>
        OnStart = Use
    }

    public enum VisualType
    {
        /// <summary>
        /// Ручная активация по юниту-противнику
        /// </summary>
        ManualEnemy,
        /// <summary>
        /// Ручная активация по юниту-польщенику
        /// </summary>
        ManualFriend,
        /// <summary>
        /// Аура от положительного источника
        /// </summary>
        AuraPositive,
        /// <summary>
        /// Аура от отрицательного источника
        /// </summary>
        AuraNegative,
        /// <summary>
        /// Аффектор от положительного источника
        /// </summary>
        AffectorPositive,
        /// <summary>
        /// Аффектор от отрицательного источника
        /// </summary>
        AffectorNegative,
        /// <summary>
        /// Тригер от атакующего источника
        /// </summary>
        TriggerAggressive,
        /// <summary>
        /// Тригер от защищающего источника
        /// </summary>
        TriggerDefensive,
        /// <summary>
        /// Призыв
        /// </summary>
        Summon
    }

    /// <summary>
    /// Computed on each read from Type and Target, never stored. A Manual ability with at least one
    /// spawn object is always Summon, whatever its Target.
    /// </summary>
    public VisualType Visual
    {
        get
        {
            switch (Type)
            {
                case UsageType.Manual:
                    if (SpawnObjects != null && SpawnObjects.Count > 0)
                        return VisualType.Summon;
                    // Initiator counts as hostile here and in the trigger branch, but as friendly
                    // for Aura and Affector, where only Enemy gives a negative visual.
                    return Target == TargetType.Enemy || Target == TargetType.Initiator
                        ? VisualType.ManualEnemy
                        : VisualType.ManualFriend;
                case UsageType.Affector:
                    return Target == TargetType.Enemy 
                        ? VisualType.AffectorNegative 
                        : VisualType.AffectorPositive;
                case UsageType.Aura:
                    return Target == TargetType.Enemy 
                        ? VisualType.AuraNegative 
                        : VisualType.AuraPositive;                
                // Every trigger kind from OnTurnStarted to OnBattleStarted lands here, and so does
                // Movement. A new UsageType without its own case will get a trigger visual.
                default:
                    return Target == TargetType.Enemy || Target == TargetType.Initiator
                        ? VisualType.TriggerAggressive 
                        : VisualType.TriggerDefensive;
            }
        }
    }

    /// <summary>
    /// Collects the parameter pickers from this ability into the two shared output lists.
    /// PrimaryEffect, SecondaryEffects and Condition are null-checked here, while the picker lists
    /// are passed to the overload as they are.
    /// </summary>
    public override void ExtractParameters(
        List<ParameterValuePicker> parametrized,
        List<RuntimeValuePicker> runtime)
    {
        // Null entries inside PrimaryEffect are skipped rather than called.
        if (PrimaryEffect != null)
            PrimaryEffect.Where(x => x != null).ToList()
                .ForEach(x => x.ExtractParameters(parametrized, runtime));
        ExtractParameters(Shots,                parametrized, runtime);
        ExtractParameters(Accuracy,             parametrized, runtime);
        ExtractParameters(AccuracyFading,       parametrized, runtime);
        ExtractParameters(Charges,              parametrized, runtime);
        ExtractParameters(Recharge,             parametrized, runtime);
        ExtractParameters(PreCharge,            parametrized, runtime);
        ExtractParameters(Range,                parametrized, runtime);
        ExtractParameters(TrigerChances,        parametrized, runtime);
        // Both nesting levels are walked, so every binding in every inner list contributes its
        // parameters.
        if (SecondaryEffects != null)
            SecondaryEffects.ForEach(x => x.ForEach(y => y.ExtractParameters(parametrized, runtime)));
        if (Condition != null)
            Condition.ForEach(x => x.ExtractParameters(parametrized, runtime));
    }
    

    public enum Source
    {
        None,
        Physic,
        Electric,
        Fire,
        Poison
    }

    public enum AbilityRangeType
    {
        Meele,
        Ranged
    }

    public enum AbilityVisibility
    {
        Hidden,
        Visible
    }

    public enum MovementType
    {
        Static,
        UnCovered,
        Normal,
        Covered
    }
}

/// <summary>
/// Used with UsageType.Movement, which the enum marks as neither counted nor applied.
/// </summary>
public class MovementAbilityData : AbilityData
{  
    /// <summary>
    /// Один элемент таблицы - тип цены в ОД на этом типе территории
    /// </summary>
    public List<AbilityData.MovementType> Movements;
}

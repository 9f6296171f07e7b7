/*
 * Keeps a battle unit's state and combat rules. The constructor derives the field echelon from the
 * squad echelon, creates and names the UnitView scene object, and builds an Ability for each of
 * the unit's abilities. Abilities are held twice, as Ability objects here and as AbilityInfo in
 * Data.Abilities; AddAbility and RemoveAbility keep both lists in step, then ParametersChanged
 * refreshes the data, the status bar and OnInitiativeChanged listeners. Hits are decided by one
 * roll against bands for accuracy, evasion and cover, and damage, movement and cover moves run as
 * coroutines on the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A unit taking part in a battle: its data, side, place on the field, abilities and state.
/// </summary>
public class UnitCombatController
{
    private readonly List<Ability> _abilities = new List<Ability>();
    private int _initiative;

    public event Action<UnitCombatController, int> OnInitiativeChanged;

    public UnitCombatController(UnitData data, UnitBattleSide side)
    {
        Data = data;
        Side = side;
        // a squad's echelon 0 is its front line; attackers hold the low half of the field, defenders the high half
        int half = Constants.EchelonCount / 2;
        // With EchelonCount 6, half is 3: attacker echelons 0, 1 and 2 become rows 2, 1 and 0, and
        // defender echelons 0, 1 and 2 become rows 3, 4 and 5, so the two front lines meet in the
        // middle.
        Echelon = side == UnitBattleSide.Attacker ? half - 1 - data.XmlData.Echelon : half + data.XmlData.Echelon;
        // _initiative holds the last initiative reported, so ParametersChanged can compute how
        // much it changed.
        _initiative = data.Initiative;

        // The views already created for this side are counted before this one exists, so the first
        // attacker of a unit type is named like "<SystemName>_a1", the next "_a2".
        // FindObjectsOfType finds only active objects.
        int number = UnityEngine.Object.FindObjectsOfType<UnitView>().Count(x => x.UnitController.Side == side) + 1;
        GameObject viewObject = new GameObject(string.Format("{0}_{1}{2}", data.XmlData.SystemName, side == UnitBattleSide.Attacker ? "a" : "d", number));
        View = viewObject.AddComponent<UnitView>();
        View.Initialize(this);

        // A copy of data.Abilities is iterated, so the loop does not depend on that list staying
        // unchanged while abilities are built.
        foreach (AbilityInfo info in data.Abilities.ToList())
        {
            _abilities.Add(CreateAbility(info, this));
        }
    }

    public UnitData Data { get; private set; }
    public UnitBattleSide Side { get; private set; }
    public int Echelon { get; private set; }
    public EchelonPosition EchelonPosition { get; set; }
    public UnitView View { get; private set; }
    public Cover Cover { get; set; }

    public bool Covered
    {
        get { return Cover != null; }
    }

    /// <summary>
    /// The unit's first manual ability that it can use now (charged, not cooling down); none when it has none.
    /// </summary>
    public Ability BaseAbility
    {
        get { return _abilities.FirstOrDefault(x => x.Info.OriginalData.Type == AbilityData.UsageType.Manual && x.Charged); }
    }

    public void SetEchelon(int echelon)
    {
        Echelon = echelon;
    }

    public List<Ability> GetAbilitiesByUsageType(AbilityData.UsageType usageType, bool onlyCharged = false)
    {
        // With onlyCharged false, every ability of the usage type is returned. A new list is
        // returned each time, so callers may change the unit's abilities while iterating it.
        return _abilities.Where(x => x.Info.OriginalData.Type == usageType && (!onlyCharged || x.Charged)).ToList();
    }

    private Ability CreateAbility(AbilityInfo info, UnitCombatController initiator)
    {
        // The aura test comes first, so an aura whose target is Spawn still becomes an
        // AuraAbility.
        if (info.OriginalData.Type == AbilityData.UsageType.Aura)
        {
            return new AuraAbility(info, this, initiator);
        }
        if (info.OriginalData.Target == AbilityData.TargetType.Spawn)
        {
            return new SpawnAbility(info, this, initiator);
        }
        return new Ability(info, this, initiator);
    }

    /// <summary>
    /// Gives the unit an effect; unless it stacks, the same effect already on the unit is replaced.
    /// </summary>
    public Ability AddAbility(AbilityInfo info, UnitCombatController initiator, bool stack)
    {
        if (!stack)
        {
            // The matches are copied first because RemoveAbility removes from _abilities, and
            // changing a List while enumerating it throws. Matching is by SystemName, so every
            // copy of that effect goes.
            foreach (Ability existing in _abilities.Where(x => x.Info.OriginalData.SystemName == info.OriginalData.SystemName).ToList())
            {
                RemoveAbility(existing);
            }
        }
        // The info is also added to Data.Abilities, so the unit data sees the effect when
        // ParametersChanged recomputes it, and RemoveAbility can take it out again.
        Data.Abilities.Add(info);
        Ability ability = CreateAbility(info, initiator);
        _abilities.Add(ability);
        ParametersChanged();
        return ability;
    }

    public Ability AddAbilityByAura(AbilityInfo info, UnitCombatController initiator, AuraAbility aura)
    {
        return AddAbility(info, initiator, true);
    }

    public void RemoveAbility(Ability ability)
    {
        // Abilities this unit does not hold are ignored, so removing one twice leaves
        // Data.Abilities and the events untouched.
        if (!_abilities.Remove(ability))
        {
            return;
        }
        Data.Abilities.Remove(ability.Info);
        ability.OnDelete();
        ParametersChanged();
    }

    private void ParametersChanged()
    {
        Data.ParametrsChanged();
        View.ShowAffectorEffects();
        // The event fires only on a real change and carries the difference: initiative going from
        // 10 to 12 reports +2 and stores 12, and a second call with nothing changed reports
        // nothing.
        int delta = Data.Initiative - _initiative;
        if (delta != 0)
        {
            _initiative = Data.Initiative;
            if (OnInitiativeChanged != null)
            {
                OnInitiativeChanged(this, delta);
            }
        }
    }

    #region Hits

    /// <summary>
    /// Chance in percent that a shot of the given accuracy hits this unit.
    /// </summary>
    public float CalculateHitChance(float accuracy, bool isMeele, bool needEvade)
    {
        // Accuracy 80 against evasion 15 and cover 25 gives 40 for a ranged shot and 65 for a
        // melee one, because cover does not count in melee. The result is clamped to 0..100.
        return Mathf.Clamp(accuracy - EvasionBand(needEvade) - CoverBand(isMeele), 0f, 100f);
    }

    /// <summary>
    /// The roll is laid over bands from the top down: at or above accuracy it misses; in the next
    /// band, as wide as evasion, it is evaded; in the next, as wide as cover, the shot hits the
    /// cover; below that it hits. With 80, 15 and 25, rolls of 85, 70, 50 and 30 give Miss, Evade,
    /// MissCovered and Hit, so the hit band equals CalculateHitChance.
    /// </summary>
    public HitType CheckHit(float accuracy, bool isMeele, bool needEvade)
    {
        float roll = RuntimeVariables.RandomDecimal(0f, 100f);
        if (roll >= accuracy)
        {
            return HitType.Miss;
        }
        if (roll >= accuracy - EvasionBand(needEvade))
        {
            return HitType.Evade;
        }
        if (roll >= accuracy - EvasionBand(needEvade) - CoverBand(isMeele))
        {
            return HitType.MissCovered;
        }
        return HitType.Hit;
    }

    public bool CheckPureEvade()
    {
        // This uses evasion alone, without the accuracy and cover that CheckHit takes into
        // account.
        return RuntimeVariables.RandomDecimal(0f, 100f) < Data.Evasion;
    }

    private float EvasionBand(bool needEvade)
    {
        // Negative evasion counts as 0, so it can never widen the hit band.
        return needEvade ? Mathf.Max(0f, Data.Evasion) : 0f;
    }

    private float CoverBand(bool isMeele)
    {
        return Covered && !isMeele ? Cover.DefenceFactor : 0f;
    }

    public IEnumerator TakeDamage(float damage, Action<bool, bool, bool> sounds, AbilityData.Source source)
    {
        // The unit's state is read before the damage, so death is true only when this call kills
        // it, not when it hits a unit that is already dead.
        bool alreadyDead = !Data.IsAlive;
        Data.TakeDamage(damage, AbilityData.Source.None);
        bool death = !alreadyDead && !Data.IsAlive;
        Debug.Log(string.Format("{0}: {1:+0;-0} health, {2} left", View.name, damage, (int)Data.Health));
        // The sound callback gets whether the unit was already dead, whether it died now, and
        // whether the damage was positive.
        sounds(alreadyDead, death, damage > 0);
        View.StatusBarController.Refresh();
        if (death)
        {
            // Buffs that the unit's auras gave to others are cleared before the battle controller
            // handles the death.
            foreach (AuraAbility aura in _abilities.OfType<AuraAbility>())
            {
                aura.ClearGeivenBuffes();
            }
            yield return View.StartCoroutine(BattleCore.BattleController.HandleUnitDeath(this, Side));
        }
    }

    #endregion

    #region Movement

    public Transform GetRotationTransform()
    {
        BattleController controller = BattleCore.BattleController;
        // Each side faces the other side's transform, so this is the point the unit turns to when
        // it faces the enemy.
        return Side == UnitBattleSide.Attacker ? controller.DefenderSide : controller.AttackerSide;
    }

    public IEnumerator Move(List<Vector3> path, bool faceEnemy = false)
    {
        View.AnimationController.PlayAnimation(UnitAnimationType.Move);
        // Each point is waited on before the next one starts. An empty path plays Move and then
        // Idle at once, without moving.
        foreach (Vector3 point in path)
        {
            yield return View.StartCoroutine(View.MoveTo(point));
        }
        View.AnimationController.PlayAnimation(UnitAnimationType.Idle);
        if (faceEnemy)
        {
            View.transform.LookAt(GetRotationTransform());
        }
    }

    public IEnumerator Move(List<Vector3> path, int echelon, Cover cover = null)
    {
        // The echelon changes before the walk, so it already holds the new value while the unit is
        // moving.
        Echelon = echelon;
        if (cover != null)
        {
            yield return View.StartCoroutine(MoveToCover(path, cover));
            yield break;
        }
        yield return View.StartCoroutine(Move(path, true));
    }

    public IEnumerator MoveToCover(List<Vector3> path, Cover cover)
    {
        // The cover is occupied and recorded before the walk. After the unit arrives, the Cover
        // animation plays for its full length, and the bar is refreshed only then to show the
        // cover.
        cover.Occupy(this);
        Cover = cover;
        yield return View.StartCoroutine(Move(path, true));
        View.AnimationController.PlayAnimation(UnitAnimationType.Cover);
        yield return new WaitForSeconds(View.AnimationController.AnimationLength(UnitAnimationType.Cover));
        View.StatusBarController.Refresh();
    }

    #endregion

    public void OnTurnStart()
    {
        // A copy is iterated, so abilities that are added or removed while handling the turn start
        // do not disturb the loop.
        foreach (Ability ability in _abilities.ToList())
        {
            ability.OnTurnStart();
        }
    }
}

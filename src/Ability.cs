/*
 * Runs a unit's combat ability in a turn-based Unity battle. It builds an ability from an
 * AbilityInfo, tracks its charges and cooldown, picks targets and plays one use out as a chain of
 * coroutines. Execute moves or turns the owner, plays the camera and animations, and spawns one
 * projectile per shot. Each projectile's hit callback goes through HandleHit and
 * ApplyPrimaryEffect, which register their routines in a shared Response. FinishAbilityExecution
 * then runs secondary effects and damage-triggered abilities, either executing them at once as new
 * Ability instances or attaching them to a unit. PreviewEffect computes hit chances and damage
 * ranges without executing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One usable instance of an ability bound to an owner unit and the unit that granted it. Level
/// selects the entry in every per-level list read from the ability data.
/// </summary>
public class Ability
{
    /// <summary>
    /// Static, so one value is shared by every instance; ApplyPrimaryEffect passes it to the
    /// numeric popup it shows on a landed hit.
    /// </summary>
    public static float megarealdamage;
    #region Ctor

    /// <summary>
    /// A Charges value of 0 in the info means unlimited uses. A positive PreCharge starts the
    /// ability on cooldown, so it stays unusable until OnTurnStart has counted that many turns
    /// down. Effects are preloaded last because PreLoadEffects reads Info and Level.
    /// </summary>
    public Ability(AbilityInfo abilityInfo, UnitCombatController owner, UnitCombatController initiator)
    {
        Info = abilityInfo;
        ChargesLeft = Info.Charges;
        InfiniteCharges = ChargesLeft == 0;
        int preCharge = Info.PreCharge;
        if (preCharge > 0)
        {
            Cooldown = preCharge;
        }

        Initiator = initiator;
        Owner = owner;
        PreLoadEffects();
    }

    #endregion

    #region Props

    public AbilityInfo Info { get; private set; }

    public UnitCombatController Owner { get; protected set; }

    public UnitCombatController Initiator { get; protected set; }

    /// <summary>
    /// Возможность использовать способность
    /// </summary>
    public bool Charged { get { return (ChargesLeft > 0 || InfiniteCharges) && Cooldown == 0;} }

    public int Level { get; protected set; }

    /// <summary>
    /// Оставшиеся заряды способности
    /// </summary>
    public int ChargesLeft { get; protected set; }

    /// <summary>
    /// Оставшийся перезядка способности
    /// </summary>
    public int Cooldown { get; protected set; }

    /// <summary>
    /// Бесконечное количество зарядов
    /// </summary>
    public bool InfiniteCharges { get; protected set; }

    /// <summary>
    /// Read through the static BattleCore on every access rather than cached, so it reflects
    /// whatever battle is current.
    /// </summary>
    protected BattleController BattleController { get { return BattleCore.BattleController; } }
    #endregion

    #region Mechanics

    /// <summary>
    /// Gathers the effect names of this ability and of each secondary effect bound at the current
    /// Level, grouped by effect type, then loads every original through the resource loader before
    /// the ability is used. Trace visuals are grouped under Hits, the same type AddAbility loads a
    /// trace with.
    /// </summary>
    private void PreLoadEffects()
    {
        Dictionary<EffectType, List<string>> effects = new Dictionary<EffectType, List<string>>();
        List<AbilityData> preloadAbilities = new List<AbilityData>();
        preloadAbilities.Add(Info.OriginalData);
        // Secondary effects are looked up by system name in the game database, so each binding
        // must name an ability the database holds.
        foreach (AbilityBinding binding in Info.OriginalData.SecondaryEffects[Level])
        {
            preloadAbilities.Add(GameCore.DataBase.Abilities[binding.EffectSystemName]);
        }

        foreach (AbilityData preloadData in preloadAbilities)
        {
            if (preloadData.Projectiles != null && preloadData.Projectiles.Count > 0)
            {
                if (!effects.ContainsKey(EffectType.Projectiles))
                {
                    effects.Add(EffectType.Projectiles, new List<string>());
                }

                // Each visual list is indexed by Level, so a non-empty list needs an entry for
                // that level.
                effects[EffectType.Projectiles].Add(preloadData.Projectiles[Level]);
            }

            if (preloadData.VisualHit != null && preloadData.VisualHit.Count > 0)
            {
                if (!effects.ContainsKey(EffectType.Hits))
                {
                    effects.Add(EffectType.Hits, new List<string>());
                }

                effects[EffectType.Hits].Add(preloadData.VisualHit[Level]);
            }

            if (preloadData.VisualShoot != null && preloadData.VisualShoot.Count > 0)
            {
                if (!effects.ContainsKey(EffectType.Attack))
                {
                    effects.Add(EffectType.Attack, new List<string>());
                }

                effects[EffectType.Attack].Add(preloadData.VisualShoot[Level]);
            }

            if (preloadData.VisualTrace != null && preloadData.VisualTrace.Count > 0)
            {
                if (!effects.ContainsKey(EffectType.Hits))
                {
                    effects.Add(EffectType.Hits, new List<string>());
                }

                effects[EffectType.Hits].Add(preloadData.VisualTrace[Level]);
            }
        }

        foreach (KeyValuePair<EffectType, List<string>> pair in effects)
        {
            foreach (string effect in pair.Value)
            {
                BattleCore.ResourceLoader.LoadOriginal(pair.Key, effect);
            }
        }
    }

    /// <summary>
    /// Lists every unit the ability could affect anywhere on the field, ignoring range. Enemy and
    /// Friend take all living units on the other or the same side. A target type not handled below
    /// leaves the list empty. Every candidate is then filtered through Condition.
    /// </summary>
    public List<UnitCombatController> SelectPossibleTargetsOnField()
    {
        List<UnitCombatController> targets = new List<UnitCombatController>();
        switch (Info.OriginalData.Target)
        {
            case AbilityData.TargetType.Initiator:
                // For Initiator targeting, a manual ability aims at its own owner and any other
                // usage type aims at the unit that granted it.
                targets.Add(Info.OriginalData.Type == AbilityData.UsageType.Manual ? Owner : Initiator);
                break;
            case AbilityData.TargetType.Self:
            case AbilityData.TargetType.Spawn:
                targets.Add(Owner);
                break;
            case AbilityData.TargetType.Enemy:
                targets = BattleController.Units.Where(x => x.Side != Owner.Side && x.Data.IsAlive).ToList();
                break;
            case AbilityData.TargetType.Friend:
                targets = BattleController.Units.Where(x => x.Side == Owner.Side && x.Data.IsAlive).ToList();
                break;
        }

        targets = targets.Where(Condition).ToList();
        return targets;
    }

    /// <summary>
    /// Same choice as SelectPossibleTargetsOnField, except enemies and friends come only from units
    /// SelectUnitsWithRange returns within Info.Range of the owner's echelon. Execution uses this
    /// list, so out-of-range units can appear as possible targets without being executable.
    /// </summary>
    public List<UnitCombatController> SelectUnitsForExecute()
    {
        List<UnitCombatController> targets = new List<UnitCombatController>();
        switch (Info.OriginalData.Target)
        {
            case AbilityData.TargetType.Initiator:
                targets.Add(Info.OriginalData.Type == AbilityData.UsageType.Manual ? Owner : Initiator);
                break;
            case AbilityData.TargetType.Self:
            case AbilityData.TargetType.Spawn:
                targets.Add(Owner);
                break;
            case AbilityData.TargetType.Enemy:
                targets = this.BattleController.SelectUnitsWithRange(Owner.Echelon, Info.Range);
                targets = targets.Where(x => x.Side != Owner.Side && x.Data.IsAlive).ToList();
                break;
            case AbilityData.TargetType.Friend:
                targets = this.BattleController.SelectUnitsWithRange(Owner.Echelon, Info.Range);
                targets = targets.Where(x => x.Side == Owner.Side && x.Data.IsAlive).ToList();
                break;
        }

        targets = targets.Where(Condition).ToList();
        return targets;
    }

    /// <summary>
    /// Writes the target's data into the condition's runtime parameters before checking, so the
    /// result always reflects the unit passed last. An ability with no condition accepts every
    /// unit.
    /// </summary>
    public bool Condition(UnitCombatController target)
    {
        if (Info.Condition == null)
        {
            return true;
        }
        Info.PassRuntimeParameters(target.Data, RuntimeValuePicker.RuntimePickerTargetType.Target);
        return Info.Condition.Check();
    }

    /// <summary>
    /// Sums values per unit across shots and spread hits. Example: two hits of -5 on the same unit
    /// leave -10 under that key.
    /// </summary>
    private void LogHit(Dictionary<UnitCombatController, float> collection, UnitCombatController target, float value)
    {
        if (collection.ContainsKey(target))
        {
            collection[target] += value;
        }
        else
        {
            collection.Add(target, value);
        }
    }

    /// <summary>
    /// Performs one use of the ability on a target. Affector and aura abilities, an uncharged
    /// ability, and a dead owner or target exit without effect. The phases run in a fixed order:
    /// uncover, move or rotate, action camera, animation, trigger popup, attack effect,
    /// projectiles, hit waiting, secondary effects, cooldown and charge, return trip and recover.
    /// The two flags are handed to FinishAbilityExecution.
    /// </summary>
    public virtual IEnumerator Execute(UnitCombatController target, bool triggerSecondaryEffects = true, bool applyDamage = true)
    {
        if (Info.OriginalData.Type == AbilityData.UsageType.Affector)
        {
            yield break;
        }

        if (Info.OriginalData.Type == AbilityData.UsageType.Aura)
        {
            yield break;
        }

        if (!Charged)
        {
            yield break;
        }

        // The condition is checked before the alive checks, and a target that fails it still
        // spends a charge.
        if (!Condition(target))
        {
            DecreaseCharges();
            yield break;
        }

        if (!target.Data.IsAlive)
        {
            yield break;
        }

        if (!Owner.Data.IsAlive)
        {
            yield break;
        }

        // Cover is captured at the start so the unit goes back into cover at the end.
        bool covered = Owner.Covered;

        if (covered)
        {
            Owner.View.AnimationController.PlayAnimation(UnitAnimationType.Uncover, 1f);
            yield return new WaitForSeconds(Owner.View.AnimationController.AnimationLength(UnitAnimationType.Cover));
        }

        List<Vector3> path = new List<Vector3>();
        // Melee abilities go to the target: the path holds the owner's echelon position followed
        // by the field path to the target. RelocateTo puts the view on the second-to-last point of
        // this list.
        if (Info.OriginalData.IsMeele)
        {
            path.Add(Owner.EchelonPosition.transform.position);
            List<Vector3> fullPath = BattleController.BattleFieldView.FindPath(Owner.EchelonPosition, target.EchelonPosition);
            path.AddRange(fullPath);
            yield return Owner.View.StartCoroutine(RelocateTo(path, target.View.transform));
            Owner.View.transform.LookAt(target.View.transform);
        }
        else
        {
            yield return Owner.View.StartCoroutine(Owner.View.AnimationController.RotateTo(target.View.transform.position));
            Owner.View.transform.LookAt(target.View.transform);
        }

        // Only the battle's active ability gets the action camera; abilities triggered as side
        // effects play without it.
        if (BattleController.ActiveAbility == this)
        {
            yield return BattleCamera.Instance.StartCoroutine(BattleCamera.Instance.ShowActionCamera(Owner.View, target.View, Info));
        }

        // Only manually used abilities play the owner's ability voice line.
        if (Info.OriginalData.Type == AbilityData.UsageType.Manual)
        {
            Persistant.Sounds.PlayUnitSound(Owner, UnitSounds.Ability1);
        }

        // Waits for the action animation's delay so projectiles leave in time with it.
        yield return Owner.View.StartCoroutine(PreVisualStuff());

        // Triggered usage types announce themselves with a localized popup over the owner and a
        // half-second pause before attacking.
        switch (Info.OriginalData.Type)
        {
            case AbilityData.UsageType.OnTurnStarted:
            case AbilityData.UsageType.OnTurnEnded:
            case AbilityData.UsageType.OnBecomeActive:
            case AbilityData.UsageType.OnBecomeInactive:
            case AbilityData.UsageType.OnMoved:
            case AbilityData.UsageType.OnCoverEntered:
            case AbilityData.UsageType.OnCoverExited:
            case AbilityData.UsageType.OnBattleStarted:
                yield return Owner.View.StartCoroutine(PopupTrigger(Owner, this));
                yield return new WaitForSeconds(0.5f);
                break;
        }

        // When an attack effect exists, its ProjectilesDelay is waited before the first shot.
        AttackEffectHandler attackEffect = SpawnAttackEffect();
        if (attackEffect != null)
        {
            yield return new WaitForSeconds(attackEffect.ProjectilesDelay);
        }

        // Обработка попаданий
        Dictionary<UnitCombatController, float> hitTargets = new Dictionary<UnitCombatController, float>();
        // Every projectile, popup, damage and reaction routine adds a child Response here.
        // hitTargets keeps the summed value applied to each unit over the whole volley.
        Response hitsResponse = new Response();

        // One projectile is spawned per shot.
        int strokeLength = Info.Shots;
        int attackTransformIndexer = 0;

        // Every projectile reports its HitType through this callback, so all shots credit the same
        // main target and share hitTargets and hitsResponse.
        Action<HitType> hitCallback = (type) =>
        {
            HandleHit(target, type, hitTargets, hitsResponse);
        };
        
        // Sound timing: OnStart with Single plays once before the volley, OnStart with PerShot
        // plays inside the loop, and OnHit sounds are played from HandleHit.
        if (Info.OriginalData.SoundTimeType == AbilityData.SoundTime.OnStart && Info.OriginalData.SoundPlay == AbilityData.SoundPlayType.Single)
        {
            Persistant.Sounds.PlaySimple(Info.OriginalData.Sound);
        }

        string projectileName = Info.Projectiles;
        // An empty name or the configured empty marker falls back to a named empty projectile, so
        // a prefab is still loaded and its Projectile component still supplies the attack point.
        if (string.IsNullOrEmpty(projectileName) || projectileName.ToLower().Trim().Equals(Constants.EmptyString))
        {
            projectileName = Constants.EmptyProjectileName;
        }

        GameObject projectileOriginal = BattleCore.ResourceLoader.LoadOriginal(EffectType.Projectiles, projectileName);
        Projectile projectileComponent = projectileOriginal.GetComponent<Projectile>();
        IEnumerable<Transform> attackTransforms = Owner.View.ExtractAttackTransforms(projectileComponent.Point);
        for (int i = 0; i < strokeLength; i++)
        {
            if (Info.OriginalData.SoundTimeType == AbilityData.SoundTime.OnStart && Info.OriginalData.SoundPlay == AbilityData.SoundPlayType.PerShot)
            {
                Persistant.Sounds.PlaySimple(Info.OriginalData.Sound);
            }

            // The hit roll is made when the shot is fired and carried by the projectile to the
            // callback.
            HitType hitState = CheckHit(target, Owner);

            Transform ownerAttackTransform = Owner.View.transform;
            // The indexer is passed by ref so successive shots can take successive attack
            // transforms of the owner's view.
            ownerAttackTransform = attackTransforms.TakeNext(ref attackTransformIndexer);
            SpawnProjectile(target, ownerAttackTransform, hitState, hitCallback, hitsResponse, projectileOriginal);

            // The spawn period is only waited when an attack effect exists.
            if (strokeLength > 0 && attackEffect != null)
            {
                yield return new WaitForSeconds(attackEffect.ProjectilesSpawnPeriod);
            }
        }

        hitsResponse.IsDone = true;
        while (!hitsResponse.IsDone)
        {
            yield return null;
        }

        // Secondary effects and damage triggers run after the volley.
        yield return Owner.View.StartCoroutine(FinishAbilityExecution(target, hitTargets, triggerSecondaryEffects, applyDamage));
        
        if (BattleController.ActiveAbility == this)
        {
            BattleCamera.Instance.HideActionCamera();
        }

        // Recharge is set only after a completed use; a zero value leaves the current cooldown as
        // it is.
        if (Info.Recharge > 0)
        {
            Cooldown = Info.Recharge;
        }

        // May remove the ability from its owner, so it comes after every step that reads the
        // ability's data for this use.
        DecreaseCharges();

        // The return trip reverses the outbound path and appends Vector3.zero. Example: [owner,
        // p1, p2] becomes [p2, p1, owner, zero], so the second-to-last point RelocateTo uses is
        // the owner's own echelon position.
        if (Info.OriginalData.IsMeele)
        {
            path.Reverse();
            path.Add(Vector3.zero);
            yield return Owner.View.StartCoroutine(RelocateTo(path, Owner.GetRotationTransform()));
        }

        // Puts a unit that started in cover back into it.
        if (covered)
        {
            Owner.View.AnimationController.PlayAnimation(UnitAnimationType.Cover, 1f);
            yield return new WaitForSeconds(Owner.View.AnimationController.AnimationLength(UnitAnimationType.Cover));
        }
    }

    /// <summary>
    /// Runs the ability of the unit when its usage type comes up, then reports that it is done.
    /// </summary>
    public IEnumerator ExecuteContinue(UnitCombatController unit, Action onComplete)
    {
        // Aura abilities aim at the unit passed in; others take the first in-range unit that
        // passes Condition. With no target the execution is skipped, but onComplete still runs.
        UnitCombatController target = this is AuraAbility ? unit : SelectUnitsForExecute().FirstOrDefault();
        if (target != null)
        {
            yield return unit.View.StartCoroutine(Execute(target));
        }
        onComplete();
    }

    /// <summary>
    /// True when the two echelon positions are more than 3 world units apart.
    /// </summary>
    private bool NeedMeeleTeleportation(EchelonPosition sourcePosition, EchelonPosition targetPosition)
    {
        return Vector3.Distance(sourcePosition.transform.position, targetPosition.transform.position) > 3f;
    }

    /// <summary>
    /// Despawns the view, jumps it to the second-to-last path point, faces it toward the given
    /// transform and spawns it again, so moving shows as vanishing and reappearing rather than a
    /// walk. The path needs at least two points.
    /// </summary>
    private IEnumerator RelocateTo(List<Vector3> path, Transform rotateToTransform)
    {
        yield return Owner.View.StartCoroutine(Owner.View.SpawnController.Despawn(false));
        Owner.View.transform.position = path[path.Count - 2];
        Owner.View.transform.LookAt(rotateToTransform);
        yield return Owner.View.StartCoroutine(Owner.View.SpawnController.Spawn(false));
    }

    /// <summary>
    /// Plays the action animation unless it is None, then waits the delay the animation controller
    /// gives for that animation, even when nothing was played.
    /// </summary>
    private IEnumerator PreVisualStuff()
    {
        UnitAnimationType animation = Info.ActionAnimation;
        if (animation != UnitAnimationType.None)
        {
            Owner.View.AnimationController.PlayAnimation(animation, 1f);
        }

        float delay = Owner.View.AnimationController.ActionDelayForAnimation(animation);
        yield return new WaitForSeconds(delay);
    }

    /// <summary>
    /// Infinite abilities never lose charges. A non-manual ability is removed from its owner once
    /// it runs out; a manual one stays at zero or below and Charged reports false. Example: a
    /// non-manual ability with 1 charge is removed after its first use.
    /// </summary>
    public void DecreaseCharges()
    {
        if (InfiniteCharges)
        {
            return;
        }

        ChargesLeft--;
        if (Info.OriginalData.Type != AbilityData.UsageType.Manual && ChargesLeft < 1)
            Owner.RemoveAbility(this);
    }

    /// <summary>
    /// Any unit on the owner's side is hit without a roll, so buffs and heals never miss. Dead
    /// units are missed. Otherwise the target rolls against the base accuracy, told whether the
    /// attack is melee and whether evasion applies.
    /// </summary>
    private HitType CheckHit(UnitCombatController target, UnitCombatController sender)
    {
        if (IsAbilityPositive(target))
        {
            return HitType.Hit;
        }

        if (!target.Data.IsAlive)
        {
            return HitType.Miss;
        }

        float abilityAccuracy = CalculateBaseAbilityAccuracy(target, sender);
        return target.CheckHit(abilityAccuracy, this.Info.OriginalData.IsMeele, NeedEvade());
    }

    /// <summary>
    /// Owner accuracy plus ability accuracy, minus the fading for each echelon beyond the first.
    /// Example: 60 + 10 with fading 5 at a distance of 3 echelons gives 70 - 5 × 2 = 60. The clamp
    /// means a distance of 0 or 1 loses nothing.
    /// </summary>
    private float CalculateBaseAbilityAccuracy(UnitCombatController target, UnitCombatController sender)
    {
        int senderAccuracy = sender.Data.Accuracy;
        int abilityAccuracy = Info.Accuracy;
        int fading = Info.AccuracyFading;
        int echelonDistance = Mathf.Abs(target.Echelon - sender.Echelon);
        int fadingStartsFrom = Mathf.Clamp(echelonDistance - 1, 0, Int32.MaxValue);
        return senderAccuracy + abilityAccuracy - fading * fadingStartsFrom;
    }

    /// <summary>
    /// The same base accuracy turned into the hit chance the target reports; only the preview uses
    /// it.
    /// </summary>
    private float CalculateFinalAbilityAccuracy(UnitCombatController target, UnitCombatController sender)
    {
        float abilityAccuracy = CalculateBaseAbilityAccuracy(target, sender);
        return target.CalculateHitChance(abilityAccuracy, this.Info.OriginalData.IsMeele, NeedEvade());
    }

    /// <summary>
    /// Evasion only applies to effects on health.
    /// </summary>
    private bool NeedEvade()
    {
        return Info.PrimaryEffect != null && Info.PrimaryEffect.Characteristic == CharacteristicType.Health;
    }

    /// <summary>
    /// Each projectile gets its own child Response in hitsResponse before launch, so the volley can
    /// be tracked. It starts unparented at the attack transform's position.
    /// </summary>
    private void SpawnProjectile(UnitCombatController target, Transform ownerAttackTransform, HitType hit, Action<HitType> hitCallback, Response hitsResponse, GameObject projectileOriginal)
    {
        GameObject obj = Pool.Instantiate(projectileOriginal, null);
        Projectile projectile = obj.GetComponent<Projectile>();
        Response response = new Response();
        hitsResponse.Childs.Add(response);
        projectile.transform.position = ownerAttackTransform.position;
        projectile.Spawn(target, hit, hitCallback, response);
    }

    /// <summary>
    /// Nothing spawns for an empty or marker name, and a name that doesn't load is logged. A prefab
    /// without a HitEffectHandler spawns nothing. Bound effects stay parented at the bind point;
    /// unbound ones are detached and placed at its world position.
    /// </summary>
    protected void SpawnHitEffect(UnitCombatController target)
    {
        string hitEffectName = Info.VisualHit;
        if (string.IsNullOrEmpty(hitEffectName) || hitEffectName.Trim().ToLower().Equals(Constants.EmptyString))
        {
            return;
        }

        GameObject hitPrefabOriginal = BattleCore.ResourceLoader.LoadOriginal(EffectType.Hits, hitEffectName);
        if (hitPrefabOriginal == null)
        {
            Debug.Log("No such effect: " + hitEffectName);
            return;
        }

        HitEffectHandler hitEffectHandler = hitPrefabOriginal.GetComponent<HitEffectHandler>();
        if (hitEffectHandler != null)
        {
            Transform hitEffectTransform = target.View.ExtractBindTransform(hitEffectHandler.BindPoint);
            if (hitEffectHandler.BindToTransform)
            {
                GameObject effectObject = Pool.Instantiate(hitPrefabOriginal, hitEffectTransform);
                effectObject.transform.localPosition = Vector3.zero;
            }
            else
            {
                GameObject effectObject = Pool.Instantiate(hitPrefabOriginal, hitEffectTransform);
                effectObject.transform.parent = null;
                effectObject.transform.position = hitEffectTransform.position;
            }
        }
    }

    /// <summary>
    /// Places one instance of the attack prefab on each attack transform of the owner's view
    /// matching the handler's Point. The first instance is made before the loop so its handler can
    /// be read, and clearing effectsObject after each placement makes the next transform get a new
    /// instance. The returned handler is the last one placed, or the first when there are no
    /// transforms, and Execute reads its delays.
    /// </summary>
    public AttackEffectHandler SpawnAttackEffect()
    {
        string attackEffectName = Info.VisualShoot;
        if (string.IsNullOrEmpty(attackEffectName) || attackEffectName.ToLower().Trim().Equals(Constants.EmptyString))
        {
            attackEffectName = Constants.EmptyAttackEffectName;
        }

        GameObject attackPrefabOriginal = BattleCore.ResourceLoader.LoadOriginal(EffectType.Attack, attackEffectName);
        if (attackPrefabOriginal != null)
        {
            GameObject effectsObject = Pool.Instantiate(attackPrefabOriginal, null);
            AttackEffectHandler effectHandler = effectsObject.GetComponent<AttackEffectHandler>();
            if (effectHandler == null)
            {
                return null;
            }

            IEnumerable<Transform> transforms = Owner.View.ExtractAttackTransforms(effectHandler.Point);
            foreach (Transform transform in transforms)
            {
                if (effectsObject == null)
                {
                    effectsObject = Pool.Instantiate(attackPrefabOriginal, null);
                    effectHandler = effectsObject.GetComponent<AttackEffectHandler>();
                }

                if (effectHandler.BindToTransform)
                {
                    effectHandler.transform.parent = transform;
                    effectHandler.transform.localPosition = Vector3.zero;
                    effectHandler.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    effectHandler.transform.position = transform.position;
                    effectHandler.transform.eulerAngles = transform.eulerAngles;
                }

                effectsObject = null;
            }

            return effectHandler;
        }

        return null;
    }

    /// <summary>
    /// Called once for each projectile with that shot's HitType, and does nothing without a primary
    /// effect. Spreading picks the affected units: Line takes the units SelectUnitsWithRange gives
    /// for the target's echelon at range 0, Splash takes every unit on the target's side, and any
    /// other value takes only the target.
    /// </summary>
    private void HandleHit(UnitCombatController target, HitType hit, Dictionary<UnitCombatController, float> hitTargets, Response hitsResponse)
    {
        List<UnitCombatController> hits = new List<UnitCombatController>();

        EffectData primaryEffect = Info.PrimaryEffect;
        if (primaryEffect == null)
        {
            return;
        }

        // OnHit sound: PerShot plays on every landing shot; otherwise it plays only while no unit
        // has been logged in hitTargets, usually the first landing shot. A covered miss counts as
        // landing here.
        if (hit == HitType.Hit || hit == HitType.MissCovered)
        {
            if (Info.OriginalData.SoundTimeType == AbilityData.SoundTime.OnHit)
            {
                if (Info.OriginalData.SoundPlay == AbilityData.SoundPlayType.PerShot)
                {
                    Persistant.Sounds.PlaySimple(Info.OriginalData.Sound);
                }
                else if (!hitTargets.Any())
                {
                    Persistant.Sounds.PlaySimple(Info.OriginalData.Sound);
                }
            }
        }

        // The fade factor measures how far a unit is from the main target. Line gives 0 for the
        // target and 1 for any other unit, Splash gives the echelon difference, and a single hit
        // uses 0.
        Func<UnitCombatController, UnitCombatController, int> fadeFactorSelector = (baseTarget, sourceTarget) => 0;
        switch (primaryEffect.Spreading)
        {
            case SpreadingType.Line:
                hits.AddRange(BattleController.SelectUnitsWithRange(target.Echelon, 0));
                fadeFactorSelector = (baseTarget, sourceTarget) => baseTarget == sourceTarget ? 0 : 1;
                break;
            case SpreadingType.Splash:
                hits.AddRange(BattleController.GetUnitsBySameSide(target));
                fadeFactorSelector = (baseTarget, sourceTarget) => Math.Abs(baseTarget.Echelon - sourceTarget.Echelon);
                break;
            default:
                hits.Add(target);
                break;
        }

        // Without a spreading parameter every unit takes the full effect and each side unit rolls
        // a normal hit. With one, side units roll only a pure evade and their damage shrinks with
        // the fade.
        bool noFading = primaryEffect.SpreadingParameter == null;

        foreach (UnitCombatController hittedUnit in hits)
        {
            if (primaryEffect.Characteristic == CharacteristicType.Health)
            {
                HitType hitType = HitType.Hit;
                if (noFading)
                {
                    // The main target reuses the roll its projectile carried, so it is not rolled
                    // twice.
                    hitType = hittedUnit == target ? hit : CheckHit(hittedUnit, Owner);
                }
                else if (hittedUnit != target)
                {
                    hitType = hittedUnit.CheckPureEvade() ? HitType.Evade : HitType.Hit;
                }

                int factor = fadeFactorSelector(target, hittedUnit);
                // isAoe is false only for the main target of a fading spread.
                bool isAoe = noFading || hittedUnit != target;
                ApplyPrimaryEffect(hittedUnit, hitType, factor, hitTargets, isAoe, hitsResponse);
            }
            else
            {
                // Effects on anything other than health roll again for every unit, the main target
                // included, with factor 0 and isAoe true.
                HitType hitType = CheckHit(hittedUnit, Owner);
                ApplyPrimaryEffect(hittedUnit, hitType, 0, hitTargets, true, hitsResponse);
            }

            // Hit visuals follow the shot's own result, not each unit's roll. With fading only the
            // main target shows one; without fading every affected unit does.
            if (hit == HitType.Hit || hit == HitType.MissCovered)
            {
                if (noFading)
                {
                    SpawnHitEffect(hittedUnit);
                }
                else if (hittedUnit == target)
                {
                    SpawnHitEffect(hittedUnit);
                }
            }
        }
    }

    /// <summary>
    /// Misses, covered misses and evades show a localized popup and a miss sound on living targets
    /// and apply nothing. A primary effect not on health records 1 for the unit, so the secondary
    /// triggers see it as affected.
    /// </summary>
    private void ApplyPrimaryEffect(UnitCombatController target, HitType hit, int fadeFactor, Dictionary<UnitCombatController, float> hitTargets, bool isAoe, Response hitsResponse)
    {
        EffectData basePrimaryEffect = Info.PrimaryEffect;
        if (hit == HitType.Miss)
        {
            if (target.Data.IsAlive)
            {
                Persistant.Sounds.PlayUnitMiss(Owner, target);
                Popup(target, GlobalSettings.Localization["on-miss"], ColorPalet.Instance.PopupTextColors.Miss, hitsResponse);
            }

            return;
        }

        if (hit == HitType.MissCovered)
        {
            if (target.Data.IsAlive)
            {
                Persistant.Sounds.PlayUnitMiss(Owner, target);
                Popup(target, GlobalSettings.Localization["on-miss-covered"], ColorPalet.Instance.PopupTextColors.Miss, hitsResponse);
            }

            return;
        }

        if (hit == HitType.Evade)
        {
            if (target.Data.IsAlive)
            {
                Persistant.Sounds.PlayUnitMiss(Owner, target);
                Popup(target, GlobalSettings.Localization["on-evade"], ColorPalet.Instance.PopupTextColors.Miss, hitsResponse);
            }

            return;
        }

        if (basePrimaryEffect == null || basePrimaryEffect.Characteristic != CharacteristicType.Health)
        {
            LogHit(hitTargets, target, 1);
            return;
        }

        float baseEffectVaue = basePrimaryEffect.EffectParameter.Value;
        float fade = basePrimaryEffect.SpreadingParameter == null ? 0 : basePrimaryEffect.SpreadingParameter.Value;
        // Example: a base of -30, fade 10 and factor 2 give delta 30 - 20 = 10 and realDamage -10.
        // With factor 3, delta is 0 and nothing is applied or logged.
        float delta = Mathf.Abs(baseEffectVaue) - fade * fadeFactor;

        if (delta > 0)
        {
            // The sign of the base value is kept, so a negative value does harm and gets the
            // damage reaction below.
            float realDamage = delta * Mathf.Sign(baseEffectVaue);
            // The target converts the raw value by damage source, and the logged total uses this
            // converted integer.
            int finalDamage = target.Data.CalculateDamage(realDamage, this.Info.OriginalData.DamageSource);
            LogHit(hitTargets, target, finalDamage);

            // TakeDamage fills in the three flags. No sound plays for a unit that was already
            // dead, a killing blow plays the kill sound, a hit without cookies plays the hit
            // sound, and a manual ability giving cookies plays the receive sound.
            Action<bool, bool, bool> sounds = (alreadyDead, death, cookies) =>
            {
                if (alreadyDead)
                {
                    return;
                }

                if (death)
                {
                    Persistant.Sounds.PlayUnitKills(Owner, target);
                }
                else if (!cookies)
                {
                    Persistant.Sounds.PlayUnitHits(Owner, target);
                }
                else if (Info.OriginalData.Type == AbilityData.UsageType.Manual)
                {
                    Persistant.Sounds.PlayUnitRecieveCookies(target);
                }
            };

            // Damage runs as a routine on the target's view; its Response joins hitsResponse after
            // the reaction and popup.
            IEnumerator takeDamage = target.TakeDamage(finalDamage, sounds, Info.OriginalData.DamageSource);
            Response damageResponse = target.View.ResponseCoroutine(takeDamage);
            if (realDamage < 0)
            {
                // A covered target runs the reaction routine without playing its reaction.
                bool playReaction = !target.Covered;
                Response reactResponse = target.View.ResponseCoroutine(target.View.RecieveDamage(isAoe, playReaction));
                hitsResponse.Childs.Add(reactResponse);
            }

            Popup(target, megarealdamage, hitsResponse);
            hitsResponse.Childs.Add(damageResponse);
        }
    }

    /// <summary>
    /// Shows a text popup over the unit and registers it in hitsResponse so the volley waits for
    /// it.
    /// </summary>
    private static void Popup(UnitCombatController target, string value, Color color, Response hitsResponse)
    {
        IEnumerator popupRoutine = PopupManager.Instance.PopupString(value, target.View.GUIPopupTransform, color);
        Response popupResponse = target.View.ResponseCoroutine(popupRoutine);
        hitsResponse.Childs.Add(popupResponse);
    }

    /// <summary>
    /// The value is truncated toward zero for display. Positive values use the positive colour;
    /// zero or below uses the negative one.
    /// </summary>
    private static void Popup(UnitCombatController target, float value, Response hitsResponse)
    {
        int valueInt = (int)value;
        Color color = value > 0 ? ColorPalet.Instance.PopupTextColors.PositiveEffects : ColorPalet.Instance.PopupTextColors.NegativeEffect;
        IEnumerator popupRoutine = PopupManager.Instance.PopupString(valueInt, target.View.GUIPopupTransform, color);
        Response popupResponse = target.View.ResponseCoroutine(popupRoutine);
        hitsResponse.Childs.Add(popupResponse);
    }

    /// <summary>
    /// Shows "+ " and the localized effect name, in the positive colour when the target shares the
    /// initiator's side.
    /// </summary>
    private IEnumerator PopupPosteffect(UnitCombatController target, UnitCombatController initiator, AbilityInfo posteffect)
    {
        string name = "+ " + GlobalSettings.Localization[posteffect.OriginalData.LocalizationKey];
        Color color = target.Side == initiator.Side ? ColorPalet.Instance.PopupTextColors.PositiveEffects : ColorPalet.Instance.PopupTextColors.NegativeEffect;
        yield return target.View.StartCoroutine(PopupManager.Instance.PopupString(name, target.View.GUIPopupTransform, color));
    }

    /// <summary>
    /// Damage-triggered sources put a localized label and a line break before the name; Manual
    /// shows the name alone. This popup always uses the positive colour.
    /// </summary>
    private IEnumerator PopupTrigger(UnitCombatController target, AbilityInfo posteffect, TriggerSource source)
    {
        string prefix = string.Empty;
        switch (source)
        {
            case TriggerSource.OnDamageRecieved:
                prefix = "on-damage-recieved";
                break;
            case TriggerSource.OnDamageDealt:
                prefix = "on-damage-dealt";
                break;
        }

        string name = string.Empty;
        if (string.IsNullOrEmpty(prefix))
        {
            name = GlobalSettings.Localization[posteffect.OriginalData.LocalizationKey];
        }
        else
        {
            name = GlobalSettings.Localization[prefix] + ":\n" + GlobalSettings.Localization[posteffect.OriginalData.LocalizationKey];
        }

        Color color = ColorPalet.Instance.PopupTextColors.PositiveEffects;
        yield return target.View.StartCoroutine(PopupManager.Instance.PopupString(name, target.View.GUIPopupTransform, color));
    }

    /// <summary>
    /// Labels the popup with the usage type that triggered the ability. The colour depends on
    /// whether the ability's initiator shares the target's side.
    /// </summary>
    private IEnumerator PopupTrigger(UnitCombatController target, Ability ability)
    {
        string prefix = string.Empty;
        switch (ability.Info.OriginalData.Type)
        {
            case AbilityData.UsageType.OnBecomeActive:
                prefix = "on-become-active";
                break;
            case AbilityData.UsageType.OnBecomeInactive:
                prefix = "on-become-inactive";
                break;
            case AbilityData.UsageType.OnBattleStarted:
                prefix = "on-battle-started";
                break;
            case AbilityData.UsageType.OnCoverEntered:
                prefix = "on-cover-entered";
                break;
            case AbilityData.UsageType.OnCoverExited:
                prefix = "on-cover-exited";
                break;
            case AbilityData.UsageType.OnMoved:
                prefix = "on-move";
                break;
            case AbilityData.UsageType.OnTurnStarted:
                prefix = "on-turn-started";
                break;
            case AbilityData.UsageType.OnTurnEnded:
                prefix = "on-turn-ended";
                break;
        }

        string name = GlobalSettings.Localization[prefix] + ":\n" + GlobalSettings.Localization[ability.Info.OriginalData.LocalizationKey];
        Color color = ability.Initiator.Side == target.Side ? ColorPalet.Instance.PopupTextColors.PositiveEffects : ColorPalet.Instance.PopupTextColors.NegativeEffect;
        yield return target.View.StartCoroutine(PopupManager.Instance.PopupString(name, target.View.GUIPopupTransform, color));
    }

    /// <summary>
    /// Does nothing when triggerSecondaryEffects is false. Otherwise it builds one container per
    /// secondary binding at the current Level, runs the manual ones at once, fires damage-dealt and
    /// damage-received abilities if any living unit took a nonzero total, then tries to attach each
    /// non-manual one as a lasting ability.
    /// </summary>
    private IEnumerator FinishAbilityExecution(UnitCombatController target, Dictionary<UnitCombatController, float> hitTargets, bool triggerSecondaryEffects, bool applyDamage)
    {
        if (triggerSecondaryEffects)
        {
            // The list is built eagerly, so CreateSecondaryAbilityContainer runs once per binding
            // and both passes below share the same AbilityInfo objects.
            List<Container<AbilityBinding, AbilityInfo>> secondaryAbilities = new List<Container<AbilityBinding, AbilityInfo>>(Info.OriginalData.SecondaryEffects[Level].Select(x => CreateSecondaryAbilityContainer(x, target)));
            IEnumerable<Container<AbilityBinding, AbilityInfo>> manualPosteffects = secondaryAbilities.Where(x => x.SecondValue.OriginalData.Type == AbilityData.UsageType.Manual);
            IEnumerator<Container<AbilityBinding, AbilityInfo>> it = manualPosteffects.GetEnumerator();
            Container<AbilityBinding, AbilityInfo> postEffectContainer;
            UnitCombatController postEffectTarget;
            
            while (it.MoveNext())
            {
                postEffectContainer = it.Current;
                // Friend, Self and Initiator secondaries fall on the owner; the rest fall on the
                // main target.
                postEffectTarget = PickTargetForManualPostEffect(postEffectContainer.SecondValue.OriginalData.Target, Owner, target);
                yield return Owner.View.StartCoroutine(ExecuteSecondaryAbility(postEffectContainer, target, postEffectTarget, applyDamage));
            }

            {
                // Triggers fire when at least one logged unit is still alive with a nonzero total.
                // The amount passed is the sum of every nonzero entry, dead units included.
                // Example: -12 on the target and -6 on a splashed neighbour pass -18.
                if (hitTargets.Any(x => Mathf.Abs(x.Value) > 0 && x.Key.Data.IsAlive))
                {
                    // With damage suppressed, triggers fire only if the main target itself has a
                    // nonzero entry; otherwise the coroutine stops here and the non-manual
                    // secondaries are skipped too.
                    if (!applyDamage)
                    {
                        if (!hitTargets.Any(x => x.Key == target && Mathf.Abs(x.Value) > 0))
                        {
                            yield break;
                        }
                    }

                    // The owner's damage-dealt abilities run first, then the main target's
                    // damage-received abilities with the owner as initiator.
                    yield return Owner.View.StartCoroutine(ExecuteOnDamageDealtAbility(Owner, target, hitTargets.Where(x => Mathf.Abs(x.Value) > 0).Sum(x => x.Value)));

                    yield return Owner.View.StartCoroutine(ExecuteOnDamageRecievedAbility(target, Owner, hitTargets.Where(x => Mathf.Abs(x.Value) > 0).Sum(x => x.Value)));
                }
            }

            IEnumerable<Container<AbilityBinding, AbilityInfo>> effects = secondaryAbilities.Where(x => x.SecondValue.OriginalData.Type != AbilityData.UsageType.Manual);
            IEnumerator<Container<AbilityBinding, AbilityInfo>> effectEnumerator = effects.GetEnumerator();
            Container<AbilityBinding, AbilityInfo> effectContainer;
            UnitCombatController abilityTarget;

            while (effectEnumerator.MoveNext())
            {
                effectContainer = effectEnumerator.Current;
                // Enemy and Friend secondaries go on the main target; the rest go on the owner.
                abilityTarget = PickTargetForPostEffect(effectContainer.SecondValue.OriginalData.Target, Owner, target);
                yield return Owner.View.StartCoroutine(AddAbility(effectContainer, abilityTarget));
            }
        }
    }

    /// <summary>
    /// Here the owner parameter is the main ability's target, while the Owner property is this
    /// ability's owner. The binding's chance is a percentage compared with a random 0–100 draw.
    /// Context and runtime parameters are passed before the condition is checked, and the new
    /// ability then runs without secondary effects of its own.
    /// </summary>
    private IEnumerator ExecuteSecondaryAbility(Container<AbilityBinding, AbilityInfo> secondaryContainer, UnitCombatController owner, UnitCombatController target, bool applyDamage)
    {
        if (target.Data.IsAlive && Owner.Data.IsAlive && secondaryContainer.FirstValue.EffectsChance.Value > RuntimeVariables.RandomDecimal(0f, 100f))
        {
            // A fresh instance with this owner as both owner and initiator, so its charges and
            // cooldown start over and its effects are preloaded.
            Ability ability = new Ability(secondaryContainer.SecondValue, Owner, Owner);
            ability.Info.PassContextParameters(secondaryContainer.FirstValue.Parameters, ParameterValuePicker.ParameterType.Context);
            ability.Info.PassRuntimeParameters(owner.Data, RuntimeValuePicker.RuntimePickerTargetType.Self);
            ability.Info.PassRuntimeParameters(target.Data, RuntimeValuePicker.RuntimePickerTargetType.Target);
            if (ability.Info.CheckCondition())
            {
                // Damage stays off only when it was suppressed and the secondary falls on this
                // ability's own owner.
                bool apply = applyDamage || (target != Owner);
                // The trigger popup is started without waiting, so it plays while the secondary
                // executes.
                owner.View.StartCoroutine(PopupTrigger(owner, ability.Info, TriggerSource.Manual));
                yield return Owner.View.StartCoroutine(ability.Execute(target, false, apply));
            }
        }
    }

    /// <summary>
    /// Needs the chance roll to pass and the unit to be alive. It builds a new AbilityInfo from the
    /// target's data at this Level, checks its condition, then attaches it to the target with this
    /// owner as initiator. The trace visual spawns at the handler's bind point, and the popup
    /// starts after half a second without being waited on.
    /// </summary>
    private IEnumerator AddAbility(Container<AbilityBinding, AbilityInfo> container, UnitCombatController target)
    {
        if (container.FirstValue.EffectsChance.Value > RuntimeVariables.RandomDecimal(0, 100) && target.Data.IsAlive)
        {
            AbilityInfo posteffectInfo = new AbilityInfo(container.SecondValue.OriginalData, target.Data, Level);
            posteffectInfo.PassRuntimeParameters(target.Data, RuntimeValuePicker.RuntimePickerTargetType.Target);
            posteffectInfo.PassContextParameters(container.FirstValue.Parameters, ParameterValuePicker.ParameterType.Context);
            if (posteffectInfo.CheckCondition())
            {
                target.AddAbility(posteffectInfo, Owner, false);
                string addEffect = posteffectInfo.VisualTrace;
                if (!string.IsNullOrEmpty(addEffect))
                {
                    GameObject effectOriginal = BattleCore.ResourceLoader.LoadOriginal(EffectType.Hits, addEffect);
                    HitEffectHandler effectComponent = effectOriginal.GetComponent<HitEffectHandler>();
                    Transform hitEffectTransform = target.View.ExtractBindTransform(effectComponent.BindPoint);
                    if (effectComponent.BindToTransform)
                    {
                        GameObject effectObject = Pool.Instantiate(effectOriginal, hitEffectTransform);
                        effectObject.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        GameObject effectObject = Pool.Instantiate(effectOriginal, null);
                        effectObject.transform.position = hitEffectTransform.position;
                    }
                }

                yield return new WaitForSeconds(0.5f);
                target.View.StartCoroutine(PopupPosteffect(target, Owner, posteffectInfo));
            }
        }
    }

    /// <summary>
    /// Manual secondaries are built from the owner's data; other secondaries use the data of the
    /// unit PickTargetForPostEffect picks, the one they will be attached to.
    /// </summary>
    private Container<AbilityBinding, AbilityInfo> CreateSecondaryAbilityContainer(AbilityBinding binding, UnitCombatController target)
    {
        AbilityData posteffect = GameCore.DataBase.Abilities[binding.EffectSystemName];
        UnitCombatController ownerContainer = Owner;
        if (posteffect.Type != AbilityData.UsageType.Manual)
        {
            ownerContainer = PickTargetForPostEffect(posteffect.Target, Owner, target);
        }

        AbilityInfo postAbility = new AbilityInfo(posteffect, ownerContainer.Data, Level);
        return new Container<AbilityBinding, AbilityInfo>() {FirstValue = binding, SecondValue = postAbility};
    }

    /// <summary>
    /// Enemy and Friend secondaries go on the main target; Self, Initiator, Spawn and any other
    /// type go on the owner.
    /// </summary>
    private UnitCombatController PickTargetForPostEffect(AbilityData.TargetType targetType, UnitCombatController owner, UnitCombatController target)
    {
        switch (targetType)
        {
            case AbilityData.TargetType.Enemy:
            case AbilityData.TargetType.Friend:
                return target;

            default:
                return owner;
        }
    }

    /// <summary>
    /// Friend, Self and Initiator stay on the owner; Enemy, Spawn and any other type go on the main
    /// target.
    /// </summary>
    private UnitCombatController PickTargetForManualPostEffect(AbilityData.TargetType targetType, UnitCombatController owner, UnitCombatController target)
    {
        switch (targetType)
        {
            case AbilityData.TargetType.Friend:
            case AbilityData.TargetType.Self:
            case AbilityData.TargetType.Initiator:
                return owner;

            default:
                return target;
        }
    }

    private UnitCombatController PickTargetForOnDamageDealt(AbilityData.TargetType targetType, UnitCombatController owner, UnitCombatController target)
    {
        switch (targetType)
        {
            case AbilityData.TargetType.Enemy:
                return target;

            default:
                return owner;
        }
    }

    private UnitCombatController PickTargetForOnDamageRecieved(AbilityData.TargetType targetType, UnitCombatController owner, UnitCombatController initiator)
    {
        switch (targetType)
        {
            case AbilityData.TargetType.Friend:
            case AbilityData.TargetType.Self:
                return owner;

            default:
                return initiator;
        }
    }

    /// <summary>
    /// Same side as the owner counts as positive; CheckHit never misses such targets and the
    /// preview marks them positive.
    /// </summary>
    private bool IsAbilityPositive(UnitCombatController target)
    {
        return target.Side == Owner.Side;
    }

    /// <summary>
    /// Counts the cooldown down by one per turn and stops at zero. Example: a PreCharge of 2 makes
    /// Charged true after two calls, if charges remain.
    /// </summary>
    public void OnTurnStart()
    {
        if (Cooldown > 0)
        {
            Cooldown--;
        }
    }

    /// <summary>
    /// An overridable hook with no behaviour in this class.
    /// </summary>
    public virtual void OnDelete()
    { }

    #endregion

    #region Post-effects

    /// <summary>
    /// Runs the owner's damage-dealt abilities, each given the summed damage as a type-dependent
    /// context value so it can scale with it. Friend, Self and Initiator targeting aims at the
    /// owner, anything else at the damaged target. Each runs without secondary effects.
    /// </summary>
    private IEnumerator ExecuteOnDamageDealtAbility(UnitCombatController owner, UnitCombatController target, float delta)
    {
        List<Ability> abilities = Owner.GetAbilitiesByUsageType(AbilityData.UsageType.OnDamageDealt, true);

        foreach (Ability ability in abilities)
        {
            NumericValuePicker parameter = new NumericValuePicker() {NumericValue = delta};
            ability.Info.PassContextParameter(parameter, ParameterValuePicker.ParameterType.TypeDependent);
            UnitCombatController abilityTarget = target;
            switch (ability.Info.OriginalData.Target)
            {
                case AbilityData.TargetType.Friend:
                case AbilityData.TargetType.Self:
                case AbilityData.TargetType.Initiator:
                    abilityTarget = owner;
                    break;
            }

            // The nested Execute enumerator is yielded directly, so Unity runs it to completion
            // before the next ability starts.
            yield return ability.Execute(abilityTarget, false, true);
        }
    }

    /// <summary>
    /// Runs the damaged unit's damage-received abilities with the same damage context. Friend and
    /// Self targeting aims at the damaged unit itself; any other type, Initiator included, aims
    /// back at the attacker.
    /// </summary>
    private IEnumerator ExecuteOnDamageRecievedAbility(UnitCombatController owner, UnitCombatController initiator, float delta)
    {
        List<Ability> abilities = owner.GetAbilitiesByUsageType(AbilityData.UsageType.OnDamageRecieved, true);

        foreach (Ability ability in abilities)
        {
            NumericValuePicker parameter = new NumericValuePicker() {NumericValue = delta};
            ability.Info.PassContextParameter(parameter, ParameterValuePicker.ParameterType.TypeDependent);
            UnitCombatController abilityTarget = initiator;
            switch (ability.Info.OriginalData.Target)
            {
                case AbilityData.TargetType.Friend:
                case AbilityData.TargetType.Self:
                    abilityTarget = owner;
                    break;
            }

            yield return ability.Execute(abilityTarget, false, true);
        }
    }

    #endregion

    /// <summary>
    /// Builds the hit preview for a manual ability. It passes target and owner data into the
    /// runtime parameters, then takes the primary effect's minimum and maximum through the target's
    /// damage calculation for the main hit. Spread neighbours, other units on the target's side for
    /// Splash and other units in its echelon for Line, get their own chance and range from the same
    /// unfaded values.
    /// </summary>
    public virtual AbilityHitDefinition PreviewEffect(UnitCombatController target)
    {
        if (Info.OriginalData.Type != AbilityData.UsageType.Manual || Info.OriginalData.Target == AbilityData.TargetType.Spawn)
        {
            return null; // Не выводим предпросмотр для эффектов, способностей, также спавнящих юнитов, так как делать предпросмотр толком нельзя
        }

        Info.PassRuntimeParameters(target.Data, RuntimeValuePicker.RuntimePickerTargetType.Target);
        Info.PassRuntimeParameters(Owner.Data, RuntimeValuePicker.RuntimePickerTargetType.Self);

        AbilityHitDefinition result = new AbilityHitDefinition();
        // The preview counts a target on the owner's side as positive, the same rule
        // IsAbilityPositive uses.
        result.Positive = target.Side == Owner.Side;
        result.AbilityName = Info.OriginalData.LocalizationKey;
        result.Hits = Info.Shots;
        result.Source = Info.OriginalData.DamageSource;

        float rawMinEffect = Info.PrimaryEffect.EffectParameter.MinimumValue;
        float rawMaxEffect = Info.PrimaryEffect.EffectParameter.MaximumValue;
        result.AdditionalHits = new List<SingleHitDefinition>();
        SingleHitDefinition mainHit = new SingleHitDefinition();
        mainHit.Target = target;
        mainHit.HitChance = CalculateFinalAbilityAccuracy(target, Owner);
        mainHit.MinimumEffect = target.Data.CalculateDamage(rawMinEffect, Info.OriginalData.DamageSource);
        mainHit.MaximumEffect = target.Data.CalculateDamage(rawMaxEffect, Info.OriginalData.DamageSource);
        result.MainHit = mainHit;

        switch (Info.PrimaryEffect.Spreading)
        {
            case SpreadingType.Splash:
                result.HitType = Info.PrimaryEffect.SpreadingParameter == null ? AbilityHitType.SplashNoFading : AbilityHitType.SplashFading;
                List<UnitCombatController> affected = new List<UnitCombatController>(BattleController.GetUnitsBySameSide(target).Where(x => x != target));
                foreach (UnitCombatController affectedTarget in affected)
                {
                    result.AdditionalHits.Add(new SingleHitDefinition() {Target = affectedTarget, HitChance = CalculateFinalAbilityAccuracy(affectedTarget, Owner), MinimumEffect = affectedTarget.Data.CalculateDamage(rawMinEffect, Info.OriginalData.DamageSource), MaximumEffect = affectedTarget.Data.CalculateDamage(rawMaxEffect, Info.OriginalData.DamageSource)});
                }

                break;

            case SpreadingType.Line:
                result.HitType = Info.PrimaryEffect.SpreadingParameter == null ? AbilityHitType.LineNoFading : AbilityHitType.LineFading;
                List<UnitCombatController> affecteds = new List<UnitCombatController>(BattleController.SelectUnitsWithRange(target.Echelon, 0).Where(x => x != target));
                foreach (UnitCombatController affectedTarget in affecteds)
                {
                    result.AdditionalHits.Add(new SingleHitDefinition() {Target = affectedTarget, HitChance = CalculateFinalAbilityAccuracy(affectedTarget, Owner), MinimumEffect = affectedTarget.Data.CalculateDamage(rawMinEffect, Info.OriginalData.DamageSource), MaximumEffect = affectedTarget.Data.CalculateDamage(rawMaxEffect, Info.OriginalData.DamageSource)});
                }

                break;

            default:
                result.HitType = AbilityHitType.Single;
                break;
        }

        return result;
    }

    /// <summary>
    /// Selects the prefix in the source-based PopupTrigger; Manual is what secondary executions
    /// pass, and it shows no prefix.
    /// </summary>
    public enum TriggerSource
    {
        OnDamageRecieved = 0,
        OnDamageDealt = 1,
        Manual = 2,
    }
}

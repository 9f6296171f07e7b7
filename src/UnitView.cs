/*
 * Owns a battle unit's scene object. Initialize, called from UnitCombatController's constructor,
 * adds child bind points for damage, popups, the weapon and the status bar, adds the animation and
 * spawn controllers, and sets up the status bar, which reads back through UnitController. Effects
 * find bind points by name and fall back to defaults. MoveTo walks at a fixed speed, and the stun
 * and affector methods change state and then refresh the bar.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;

/// <summary>
/// The unit on the battle field: its transform, the points effects bind to, its animations, status bar and selection.
/// </summary>
public class UnitView : MonoBehaviour
{
    public const string WeaponPoint = "Weapon";

    [SerializeField] private float _moveSpeed = 4f;

    private readonly List<Transform> _bindPoints = new List<Transform>();

    public UnitCombatController UnitController { get; private set; }
    public Transform DamageRecieverTransform { get; private set; }
    public Transform GUIPopupTransform { get; private set; }
    public UnitAnimationController AnimationController { get; private set; }
    public UnitStatusBar StatusBarController { get; private set; }
    public SpawnController SpawnController { get; private set; }
    public SelectionType? Selection { get; set; }
    public bool Stunned { get; private set; }

    public bool IsSelected
    {
        get { return Selection.HasValue; }
    }

    public void Initialize(UnitCombatController unitController)
    {
        UnitController = unitController;
        // The offsets are local to the unit: the damage point is 1 above its pivot, popups 2.2,
        // the bar 2.6, and the weapon is forward and to the right.
        DamageRecieverTransform = CreateBindPoint("DamageReciever", new Vector3(0f, 1f, 0f));
        GUIPopupTransform = CreateBindPoint("Popup", new Vector3(0f, 2.2f, 0f));
        CreateBindPoint(WeaponPoint, new Vector3(0.3f, 1.2f, 0.6f));
        AnimationController = gameObject.AddComponent<UnitAnimationController>();
        SpawnController = gameObject.AddComponent<SpawnController>();
        // The status bar is set up last because its first Refresh reads UnitController and the
        // view's name.
        StatusBarController = CreateBindPoint("StatusBar", new Vector3(0f, 2.6f, 0f)).gameObject.AddComponent<UnitStatusBar>();
        StatusBarController.Initialize(this);
    }

    private Transform CreateBindPoint(string pointName, Vector3 localPosition)
    {
        Transform point = new GameObject(pointName).transform;
        point.parent = transform;
        point.localPosition = localPosition;
        _bindPoints.Add(point);
        return point;
    }

    public IEnumerable<Transform> ExtractAttackTransforms(string point)
    {
        List<Transform> points = _bindPoints.Where(x => x.name == point).ToList();
        // An unknown point name falls back to every Weapon point; Initialize creates one.
        return points.Count > 0 ? points : _bindPoints.Where(x => x.name == WeaponPoint).ToList();
    }

    public Transform ExtractBindTransform(string bindPoint)
    {
        // An unknown name gives the damage receiver point, so callers always get a transform.
        return _bindPoints.FirstOrDefault(x => x.name == bindPoint) ?? DamageRecieverTransform;
    }

    public IEnumerator MoveTo(Vector3 point)
    {
        Vector3 start = transform.position;
        // The duration comes from distance and speed: 8 units at speed 4 take 2 seconds. At zero
        // distance the turn and the loop are skipped.
        float duration = Vector3.Distance(start, point) / _moveSpeed;
        if (duration > 0f)
        {
            transform.LookAt(point);
        }
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, point, time / duration);
            yield return null;
        }
        // The exact point is set at the end because the last frame step usually stops short of it.
        transform.position = point;
    }

    public IEnumerator RecieveDamage(bool isAoe, bool playReaction)
    {
        // Dead units, and calls that ask for no reaction, play nothing.
        if (!playReaction || !UnitController.Data.IsAlive)
        {
            yield break;
        }
        AnimationController.PlayAnimation(UnitAnimationType.Hit);
        yield return new WaitForSeconds(AnimationController.AnimationLength(UnitAnimationType.Hit));
        // After the hit, the unit goes back to the pose for its state: Cover if it is covered,
        // Idle otherwise.
        AnimationController.PlayAnimation(UnitController.Covered ? UnitAnimationType.Cover : UnitAnimationType.Idle);
    }

    public void SetStunStatus(bool stunned)
    {
        Stunned = stunned;
        StatusBarController.Refresh();
    }

    public void ShowAffectorEffects()
    {
        StatusBarController.Refresh();
    }

    /// <summary>
    /// A turn has passed: temporary effects on the unit lose a charge and end when none is left.
    /// </summary>
    public void DecreaseAffectors()
    {
        // GetAbilitiesByUsageType returns a new list, so an affector that ends while losing a
        // charge does not break the loop.
        foreach (Ability affector in UnitController.GetAbilitiesByUsageType(AbilityData.UsageType.Affector).Where(x => !x.InfiniteCharges))
        {
            affector.DecreaseCharges();
        }
        ShowAffectorEffects();
    }

    public void OnClick()
    {
        BattleCore.BattleController.OnUnitClicked(UnitController);
    }
}

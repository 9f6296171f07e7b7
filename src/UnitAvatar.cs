/*
 * Shows a unit's portrait, level and health in a UI slot, or an unknown sprite, "?" and no health
 * when the avatar is not interactable. Initialize stores the unit and calls Refresh, which also
 * hides the skull and level-up markers that ForceShowScull and ForceShowLevelUp turn on
 * afterwards. OnDragStart records the position that MoveToOldPosition later returns the avatar to.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Portrait of a unit: avatar, level and health, draggable between echelons and squads.
/// </summary>
public class UnitAvatar : ControlledUIObject
{
	[SerializeField] private UISprite _portrait;
	[SerializeField] private UILabel _level;
	[SerializeField] private UILabel _health;
	[SerializeField] private GameObject _scull;
	[SerializeField] private GameObject _levelUp;

	private bool _isInteractable;
	private Vector3 _oldPosition;

	public UnitData Unit { get; private set; }

	public bool CanDrag { get; private set; }

	public void Initialize(UnitData unit, bool isInteractable)
	{
		Unit = unit;
		_isInteractable = isInteractable;
		Refresh();
	}

	public virtual void Refresh()
	{
		_portrait.spriteName = _isInteractable ? Unit.UnitOriginalData.AvatarName : "unit-unknown";
		_level.text = _isInteractable ? Unit.Level.ToString() : "?";
		// Health below zero shows as 0: with -12.5 health out of 40, the cast gives -12 and Max
		// raises it, so the label reads "0/40".
		_health.text = _isInteractable ? string.Format("{0}/{1}", Mathf.Max(0, (int)Unit.Health), Unit.MaxHealth) : string.Empty;
		_scull.SetActive(false);
		_levelUp.SetActive(false);
	}

	public override void Clear()
	{
		base.Clear();
		Unit = null;
		_portrait.spriteName = string.Empty;
		_level.text = string.Empty;
		_health.text = string.Empty;
	}

	public void SetDrag(bool canDrag)
	{
		CanDrag = canDrag;
	}

	public override void OnDragStart()
	{
		if (!CanDrag)
		{
			return;
		}
		// A blocked drag returns before this point, so _oldPosition keeps the place of the last
		// drag that did start.
		_oldPosition = transform.position;
		base.OnDragStart();
	}

	public IEnumerator MoveToOldPosition()
	{
		yield return StartCoroutine(GoToPosition(_oldPosition, transform.rotation));
	}

	/// <summary>
	/// Gives the child widgets, inactive ones included, consecutive depths from depth and returns
	/// the next free one, so calls can be chained: three widgets from 10 get 10, 11 and 12, and the
	/// call returns 13.
	/// </summary>
	public int SetDepth(int depth)
	{
		foreach (var widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.depth = depth++;
		}
		return depth;
	}

	public void ForceShowScull()
	{
		_scull.SetActive(true);
	}

	public void ForceShowLevelUp()
	{
		_levelUp.SetActive(true);
	}
}

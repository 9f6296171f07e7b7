/*
 * A pooled map marker whose sprite, position and animations are set by IndicatorGUI. It remembers
 * its action and map point so IndicatorGUI can match markers to points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointInidicator : PoolComponent {

	public tk2dSprite Sprite;

	public IndicatorGUI.MapAction Action {
		get;
		private set;
	}

	public MapPoint MapPoint {
		get;
		private set;
	}

	void Start() {
	}

	void Update() {
	
	}

	public void SetScale(Vector3 scale) {
		Sprite.scale = scale;
	}

	public void SetAction(IndicatorGUI.MapAction action, MapPoint mapPoint) {
		Action = action;
		// The sprite is looked up by the enum member's name, such as "Attack".
		Sprite.SetSprite(action.ToString());
		transform.position = mapPoint.transform.position + Vector3.back;
		MapPoint = mapPoint;
	}

	/// <summary>
	/// Scales out, waits for the clip's length, then scales back in without returning to the pool,
	/// so the same object can flash again.
	/// </summary>
	public IEnumerator ShowThenHide() {
		GetComponent<Animation>().Play("IndicatorScaleOut");
		yield return new WaitForSeconds(GetComponent<Animation>()["IndicatorScaleOut"].length);
		GetComponent<Animation>().Play("IndicatorScaleIn");
	}

	public IEnumerator Hide() {
		GetComponent<Animation>().Play("IndicatorScaleIn");
		yield return new WaitForSeconds(GetComponent<Animation>()["IndicatorScaleIn"].length);
		Pool.ReturnToPool(gameObject);
	}

	public void Show() {
		GetComponent<Animation>().Play("IndicatorScaleOut");
		GetComponent<Animation>().PlayQueued("IndicatorScale");
	}


	public override void OnPoolInitialization() {
	}

	public override void OnPoolActivation() {
	}

	/// <summary>
	/// Clearing MapPoint lets IndicatorGUI recognise and drop markers that have already been
	/// pooled.
	/// </summary>
	public override void OnPoolDeactivation() {
		MapPoint = null;
	}
}

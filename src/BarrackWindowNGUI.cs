/*
 * Builds the barrack screen from the CardsManager card data. Initialize shows the premium or
 * non-premium panel and empties both unit containers. It then rebuilds CardsManager.unit and adds
 * a prefab for every card to the overview list. Cards with condition 2 also go to the hospital
 * list. A coroutine refreshes death times every five seconds. The hospital tab works out the cost
 * of healing everything and allows heal-all only when that cost is nonzero and within the human
 * player's money.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BarrackWindowNGUI : BaseInterface
{
	public GameObject prefabsPlace;
	public GameObject tohealprefabplace;
	public Transform UnitPrefab;
	public GameObject HospitalGO;
	public GameObject OverviewGO;
	public GameObject HealButton;
	public GameObject Premium;
	public GameObject NonPremium;
	public UIScrollBar HospitalScroll;
	public UIScrollBar OverviewScroll;
	private bool canhealthemall;
	public UILabel BulletsCount;

	public virtual void Initialize ()
	{
		Debug.Log("InitBarrack");
		if (Constants.IsPremium) {
			Premium.SetActive (true);
			NonPremium.SetActive (false);
		} else {
			Premium.SetActive (false);
			NonPremium.SetActive (true);
		}

		// DestroyImmediate lowers childCount at once. Destroy would defer the removal to the end
		// of the frame, so this while loop would never end.
		foreach (GameObject place in new[] { prefabsPlace, tohealprefabplace }) {
			while (place.transform.childCount > 0) {
				DestroyImmediate (place.transform.GetChild (0).gameObject);
			}
		}
		// AddUnits rebuilds CardsManager.unit, and AddUnitsToHeal reads it, so AddUnits must run
		// first.
		AddUnits ();
		AddUnitsToHeal ();
		// Each call to Initialize starts another refresh chain alongside any chain that is already
		// running.
		this.StartCoroutine (RefreshDeathTimeCoroutine ());
	}

	/// <summary>
	/// Refreshes now, waits 5 seconds, then starts a fresh copy of itself. The chain runs until
	/// this object's coroutines stop, for example when it is disabled or destroyed.
	/// </summary>
	private IEnumerator RefreshDeathTimeCoroutine() {
		CardsManager.RefreshDeathTime ();
		yield return new WaitForSeconds (5f);
		this.StartCoroutine (RefreshDeathTimeCoroutine ());
	}

	public void Healall() {
		// canhealthemall is set only in HospitalClick, so it stays false until the hospital tab
		// has been opened.
		if (canhealthemall) {
			CardsManager.HealAll ();
		}
	}

	private void AddUnitsToHeal ()
	{
		if (CardsManager.unit.Length != 0) {
			for (int i = 0; i < CardsManager.unit.Length; i++) {
				CardsManager.CheckSquads (CardsManager.unit [i]);

				// CheckSquads runs for every card, but only cards whose condition is 2 are added
				// to the hospital list.
				if (CardsManager.unit [i].cardcondition == 2) 
				{
					CardsManager.AddUnit (CardsManager.unit [i], tohealprefabplace, UnitPrefab.gameObject);
				}
			}
		}
	}

	private void AddUnits ()
	{
		// The array is sized from cardlvl, and the loop indexes the other card arrays with the
		// same index, so those arrays must be at least as long.
		CardsManager.unit = new UnitCardsCollection[CardsManager.cardlvl.Length];

		if (CardsManager.unit.Length != 0) {
			for (int i = 0; i < CardsManager.unit.Length; i++) {
				CardsManager.unit [i] = new UnitCardsCollection (
					CardsManager.cardsys [i],
					CardsManager.cardicon [i],
					CardsManager.cardid [i],
					CardsManager.cardlvl [i],
					CardsManager.cardcondition [i],
					CardsManager.carddeathtime [i]);
				
				CardsManager.CheckSquads (CardsManager.unit [i]);
				CardsManager.AddUnit (CardsManager.unit [i], prefabsPlace, UnitPrefab.gameObject);
			}
			OverviewScroll.ForceUpdate ();
			prefabsPlace.GetComponent<UITable> ().Reposition ();

			CardsManager.RefreshDeathTime ();
		} else {
			Debug.Log ("Player has no cards");
		}
		// Runs even when there are no cards. The overview tab passes false here, and the hospital
		// tab passes true.
		CardsManager.RefreshCards (false);
	}

	public void HospitalClick ()
	{
		HospitalGO.SetActive (true);
		OverviewGO.SetActive (false);
		CardsManager.RefreshCards (true);
		tohealprefabplace.GetComponent<UITable> ().Reposition ();
		int count = CardsManager.GetBulletCountToHeal ();
		BulletsCount.text = count.ToString ();
		// Healing is blocked if the cost exceeds the player's money or is zero. For example, a
		// cost of 30 with 20 money, or no wounded units, greys the button. The else branch sets
		// only the flag and leaves the sprite as it is.
		if (count > MapCore.Map.GetHumanPlayer ().Resources.Money || count == 0) {
			canhealthemall = false;
		HealButton.GetComponent<UISprite> ().spriteName = "ui-panel-grey";
			
		} else {
			canhealthemall = true;
		}
	}

	public void OverviewClick ()
	{
		HospitalGO.SetActive (false);
		OverviewGO.SetActive (true);
		CardsManager.RefreshCards (false);
	}

	public void OnCardMarketButtonClick() {
		MapCore.Map.MapGui.OpenCardShop ();
	}

	public override void OnButtonBackPush ()
	{
		MapCore.Map.MapGui.OnBigWindowClose ();
		base.OnButtonBackPush ();
	}
}

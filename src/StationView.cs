/*
 * Keeps a station's map marker in step with the station's state. Initialize stores the station,
 * creates bare child widgets when none were set in the inspector, then runs the refresh methods,
 * which read the owner, the squads at the position and the starvation flag. Initialize must come
 * before any other method, since every one of them reads that station. The eye toggle flips a
 * private flag that shows or hides the eye label, and SetIcon fills that label with the owner's
 * faction name.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// A station on the map: its owner's icon, hunger sign, squad count, relation marker and the eye-mode info.
/// </summary>
public class StationView : MonoBehaviour
{
	[SerializeField] private UISprite _ownerIcon;
	[SerializeField] private UISprite _diplomacyIndicator;
	[SerializeField] private UILabel _squadIndicator;
	[SerializeField] private UILabel _eyeInfo;
	[SerializeField] private GameObject _starving;

	private Station _station;
	private bool _eyeMode;

	public void Initialize(Station station)
	{
		_station = station;
		// Only the owner icon is checked; when it is null, all five widgets are created as
		// children of this object.
		if (_ownerIcon == null)
		{
			_ownerIcon = AddWidget<UISprite>("owner");
			_diplomacyIndicator = AddWidget<UISprite>("diplomacy");
			_squadIndicator = AddWidget<UILabel>("squads");
			_eyeInfo = AddWidget<UILabel>("eye");
			_starving = AddWidget<UISprite>("starving").gameObject;
		}
		SetIcon();
		ResetStationDiplomaticIndicators();
		// Null means every visible squad at the position is counted.
		ResetSquadIndicators(null);
		_eyeInfo.gameObject.SetActive(_eyeMode);
	}

	public void SetIcon()
	{
		Faction faction = _station.Owner.Faction;
		_ownerIcon.gameObject.SetActive(faction != Faction.None);
		_ownerIcon.spriteName = GlobalSettings.CreateSquadFactionIconName(faction);
		_starving.SetActive(_station.Starve);
		_eyeInfo.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey(faction));
	}

	public void ResetStationDiplomaticIndicators()
	{
		Player owner = _station.Owner;
		// Human-owned, factionless and neutral stations get no relation marker; only other
		// players' stations are colored by their relation toward the human player's faction.
		bool foreign = !owner.IsHuman && owner.Faction != Faction.None && owner.Faction != Faction.Neutral;
		_diplomacyIndicator.gameObject.SetActive(foreign);
		if (foreign)
		{
			_diplomacyIndicator.color = MapCore.MapColorPalette.GetRelationColor(owner.GetRelation(MapCore.Map.HumanPlayer.Faction));
		}
	}

	public void ResetSquadIndicators(Squad squad)
	{
		// When a squad is given, a visible squad counts only if it is that squad or is not
		// human-owned, so the player's other squads are left out; with null, every visible squad
		// counts. Example: two visible human squads and one visible enemy squad, passing one of
		// the human squads, gives 2.
		int count = _station.Position.Squads.Count(x => x.IsVisible && (squad == null || x == squad || !x.Player.IsHuman));
		// A count of zero leaves the label empty rather than showing 0.
		_squadIndicator.text = count > 0 ? count.ToString() : string.Empty;
	}

	public void EyeTrigger()
	{
		_eyeMode = !_eyeMode;
		_eyeInfo.gameObject.SetActive(_eyeMode);
	}

	public void ShowStationCaptureDialog(Player newOwner)
	{
		var dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>(false);
		dialog.Initialize(GlobalSettings.Localization.LocalizeStationName(_station.Position.SysName),
			string.Format(GlobalSettings.Localization.LocalizeString("station-captured"),
				GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey(newOwner.Faction))),
			GlobalSettings.Localization.LocalizeString("ui-button-accept"));
	}

	public void SettleAnim()
	{
		StartCoroutine(FadeIn());
	}

	private IEnumerator FadeIn()
	{
		// Alpha rises by 0.1 each frame, so the fade takes about ten frames; the float sum can
		// stop just under 1, so the line after the loop sets it exactly.
		for (float alpha = 0f; alpha < 1f; alpha += 0.1f)
		{
			_ownerIcon.alpha = alpha;
			yield return null;
		}
		_ownerIcon.alpha = 1f;
	}

	private T AddWidget<T>(string widgetName) where T : Component
	{
		var go = new GameObject(widgetName);
		go.transform.parent = transform;
		return go.AddComponent<T>();
	}
}

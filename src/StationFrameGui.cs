/*
 * Frame for the selected map point. It shows the station name, slots, workers, money and food
 * upkeep with sign colors, the owner faction icon, and the action and squads buttons.
 * RefreshRoutine waits for any running refresh and hides the frame when there is no point or the
 * mode is Hide. When the point has changed, it hides before filling in the new data, then plays
 * "show". CheckActionButton works out the station's command and stores it in _command, and
 * OnActionButtonClick later acts on that stored command. Both click handlers also clean up
 * tutorial objects in campaign 1.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class StationFrameGui : MonoBehaviour 
{
    public enum ViewMode
    {
		Hide,
        Normal,
        NoButtons
    }

    /// <summary>
    /// Set only on the populating path, so a hide request doesn't block other refreshes.
    /// </summary>
    public bool InRefresh { get; private set; }
    [SerializeField] private UIButton _actionButton;
    [SerializeField] private UIButton _bunkerButton;
    [SerializeField] private UIButton _squadsButton;
    [SerializeField] private ControllableTween _overAllContainer;
    [SerializeField] private UILabel _peoples;
    [SerializeField] private UILabel _money;
    [SerializeField] private UILabel _food;
    [SerializeField] private UILabel _slots;
    [SerializeField] private UILabel _name;
    /// <summary>
    /// Used for station states that show text in place of the settle graphic.
    /// </summary>
    [SerializeField] private UILabel _actionLabel; //if we need simple label for station button
    [SerializeField] private GameObject _settlego;
	[SerializeField] private UISprite _icon;
	[SerializeField] private ControlledUIObject _diplomacyButton;

	private MapPoint _mapPoint;
    private ViewMode _viewMode;

    /// <summary>
    /// The command the buttons were last set up for; the action click dispatches on it rather than
    /// recomputing it.
    /// </summary>
    private StationCommands _command;

    public void Refresh()
    {
        StartCoroutine(RefreshRoutine(MapCore.Map.SelectedMapPoint));
    }

    public void SetMode(ViewMode viewMode)
    {
		_viewMode = viewMode;
		Refresh();
	}

    public IEnumerator RefreshRoutine(MapPoint mapPoint)
    {
        while (InRefresh)
        {
            yield return null;
        }

        if (mapPoint == null || _viewMode == ViewMode.Hide)
        {
            // _mapPoint is still updated, so reopening the same point later skips the extra hide.
            _mapPoint = mapPoint;
            yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
            yield break;
        }

        InRefresh = true;
        if (mapPoint != _mapPoint)
        {
            yield return StartCoroutine(_overAllContainer.PlayTween("hide"));
        }
        _mapPoint = mapPoint;

        _name.text =
            (GlobalSettings.Localization.LocalizeStationName(_mapPoint.SysName)).Replace("\n", " ");

        var station = mapPoint.GetStation();
        if (station == null)
        {
            _slots.text = "-";
            _peoples.text = "-";
            _food.text = "-";
            _money.text = "-";
        }
        else
        {
            _slots.text = String.Format("{0}/{1}", station.FreeSlotCount, station.Slots.Count);

            var resources = station.UpkeepResources();
            // Zero counts as positive: 5 shows "+5", 0 shows "+0", and -3 shows "-3" in the
            // negative color.
            _money.text = resources.Money >= 0 ? "+" + resources.Money : resources.Money.ToString();
            _money.color = resources.Money >= 0
                ? MapCore.MapColorPalette.InterfaceColors.ResourcePositive
                : MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
			_food.text = resources.Food >= 0 ? "+" + resources.Food : resources.Food.ToString();
            _food.color = resources.Food >= 0
                ? MapCore.MapColorPalette.InterfaceColors.ResourcePositive
                : MapCore.MapColorPalette.InterfaceColors.ResourceNegative;

            // Shown as free workers over total workers; slots use the same free/total form.
            _peoples.text = station.FreeWorkers.Count + "/" + station.Workers.Count;
        }

        SetIcon(station);
        

        // Both checks are started but not awaited; they set their buttons synchronously before
        // their first yield.
        StartCoroutine(CheckActionButton(station));
        StartCoroutine(CheckSquadButton(station));

        yield return StartCoroutine(_overAllContainer.PlayTween("show"));
        
        InRefresh = false;
    }

	public void SetIcon(Station station)
	{
		_diplomacyButton.Clear();
		// No station, or an unowned one, hides the icon and adds no click handler.
		if (station == null || station.Owner.Faction == Faction.None)
		{
			_icon.gameObject.SetActive(false);
		}
		else
		{
			_icon.spriteName = GlobalSettings.CreateBigFactionIconName(station.Owner.Faction);
			_icon.gameObject.SetActive(true);
			// Clear is called on every SetIcon before the handler is added again.
			_diplomacyButton.Click += DiplomacyButtonOnClick;
		}
	}

	private void DiplomacyButtonOnClick(GameObject gameObject)
	{
		// Clicks do nothing unless the current player is human. The station is read again from
		// _mapPoint at click time.
		if (!MapCore.Map.CurrentPlayer.IsHuman)
		{
			return;
		}
		var station = _mapPoint.GetStation();
		if (station == null)
		{
			return;
		}
		// A human owner opens the notebook, and any other owning faction opens that faction's
		// view.
		if (station.Owner.IsHuman)
		{
			MapCore.Map.MapGui.OpenNotebook();
		}
		else if (station.Owner.Faction != Faction.None)
		{
			MapCore.Map.MapGui.ShowFaction(station.Owner.Faction);
		}
	}

    public IEnumerator CheckSquadButton(Station station)
    {
        if (_viewMode == ViewMode.Hide || _viewMode == ViewMode.NoButtons)
        {
            _squadsButton.isEnabled = false;
            yield break;
        }

        // Enabled when at least one squad at the point is visible.
        if (_mapPoint.Squads.Count(x => x.IsVisible) > 0)
        {
            _squadsButton.isEnabled = true;
        }
        else
        {
            _squadsButton.isEnabled = false;
        }
    }

    public IEnumerator CheckActionButton(Station station)
    {
        if ((_viewMode == ViewMode.Hide) || (_viewMode == ViewMode.NoButtons))
        {
            _actionButton.isEnabled = false;
            yield break;
        }

        var availableCommand = station != null ? station.GetActionCommand() : StationCommands.None;
        // When the available command changes, the button is disabled first; each case below then
        // decides its state. The Bunker case does not re-enable it.
        if (_command != availableCommand)
        {
            _actionButton.isEnabled = false;    
        }

        switch (availableCommand)
        {
            case StationCommands.None:
                _actionButton.gameObject.SetActive(true);
                _bunkerButton.gameObject.SetActive(false);
                _actionButton.isEnabled = false;
                // The checks run in order: a missing station, then a non-settlable station, then
                // one the human can settle (graphic shown but button disabled), then a settled
                // one; any other station gets the unsettlable text.
                if (station == null)
                {
                    _settlego.SetActive(false);
                    _actionLabel.gameObject.SetActive(true);
                    _actionLabel.text = GlobalSettings.Localization.LocalizeString("station-frame-destroyed");
                }
                else if (station.SettleStatus == StationSettleStatus.NonSettlable)
                {
                    _settlego.SetActive(false);
                    _actionLabel.gameObject.SetActive(true);
                    _actionLabel.text = GlobalSettings.Localization.LocalizeString("station-frame-unsettleble");
                }
                else if (station.CanBeSettled(MapCore.Map.HumanPlayer))
                {
                    _settlego.SetActive(true);
                    _actionLabel.gameObject.SetActive(false);
                }
                else if (station.IsSettled())
                {
                    _settlego.SetActive(false);
                    _actionLabel.gameObject.SetActive(true);
                    _actionLabel.text = GlobalSettings.Localization.LocalizeString("station-frame-enter");
                }
                else
                {
                    _settlego.SetActive(false);
                    _actionLabel.gameObject.SetActive(true);
                    _actionLabel.text = GlobalSettings.Localization.LocalizeString("station-frame-unsettleble");
                }
                break;
            case StationCommands.Settle:
                _actionButton.gameObject.SetActive(true);
                _bunkerButton.gameObject.SetActive(false);
                _actionButton.isEnabled = true;
                _settlego.SetActive(true);
                _actionLabel.gameObject.SetActive(false);
                break;
			case StationCommands.Bunker:
				_settlego.SetActive(false);
				_actionButton.gameObject.SetActive(false);
				_bunkerButton.gameObject.SetActive(true);
				break;
            case StationCommands.Enter:
                _actionButton.gameObject.SetActive(true);
                _bunkerButton.gameObject.SetActive(false);
                _settlego.SetActive(false);
                _actionLabel.gameObject.SetActive(true);
                _actionButton.isEnabled = true;
				_actionLabel.text = GlobalSettings.Localization.LocalizeString("station-frame-enter");
                break;
        }

        _command = availableCommand;
        yield return null;
    }

    public void OnSquadButtonClick()
    {
        // Campaign 1 is the tutorial; opening squads always clears its objects and step9softlock.
        if (MenuLoader.CampaignIndex == 1)
        {
			// tutorial!
			TutoralObject.DestroyObjects(true, true);
            GlobalTutorial.step9softlock = false;
        }
        MapCore.Map.MapGui.OpenJournal(_mapPoint, StationWindowNGUI.UnitsTabKey);
    }

    public void OnActionButtonClick()
    {
        if (MenuLoader.CampaignIndex == 1)
        {
            // tutorial!
            if (GlobalTutorial.tutorialcount == 10 || GlobalTutorial.tutorialcount == 13)
            {
				TutoralObject.DestroyObjects(true, true);
	            GlobalTutorial.step9softlock = false;
            }
        }

        var station = _mapPoint.GetStation();
        var humanPlayer = MapCore.Map.GetHumanPlayer();
        if (station == null || humanPlayer == null)
        {
            return;
        }

        // Dispatches on the command from the last CheckActionButton, which may differ from what
        // the station offers now.
        switch (_command)
        {
            case StationCommands.Bunker:
                {
                    MapCore.Map.MapGui.OpenBunker();
					UnityEngine.Debug.Log("OpenBunker");
                    break;
                }
            case StationCommands.Enter:
                {	
                    MapCore.Map.MapGui.OpenJournal(_mapPoint);
                    break;
                }
            case StationCommands.Settle:
                {
					var post = humanPlayer.GetFactionForpost();
                    // A settle block takes priority: its message is shown even when the player
                    // could afford to settle.
                    if (MapCore.StationBlockManager.BlockCheck(_mapPoint.SysName, StationBlockData.BlockType.SettleBlock))
                    {
                        var text = MapCore.StationBlockManager.GetBlockMessage(_mapPoint.SysName, StationBlockData.BlockType.SettleBlock);
                        var dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>(false);
                        dialog.Initialize(String.Empty, text, new[] { GlobalSettings.Localization.LocalizeString("ui-yes") });
                    }
                    else if (post.CheckResourceReq(humanPlayer))
                    {
                        Persistant.Sounds.PlayMapSound("settle");
                        station.View.SettleAnim();
                        station.SettleStation(humanPlayer);
                    }
                    else
                    {
                        var dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>(false);
                        // The localized message gets the forpost's money requirement inserted as
                        // its first format argument.
                        dialog.Initialize(String.Empty, String.Format(GlobalSettings.Localization.LocalizeString("station-no-money-for-settle"), post.ResourceReq.Money), new[] { GlobalSettings.Localization.LocalizeString("ui-yes") });
                    }

                    break;
                }
        }
    }
}

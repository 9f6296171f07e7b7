/*
 * Fills one station row of a notebook-style list from a Station: its name and marker colour,
 * income, worker and slot counts, starvation and construction state, visible squads, hireable unit
 * avatars and building slots. Initialize must run first. It stores the station and the close
 * callback, sets the labels, then calls GetSquads, GetHire and ShowBuildings in that order.
 * OnButtonPressed later uses the stored station and callback to close the list and select the
 * station on the map. Cleanup drops the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class NotebookStationItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _bulletsIncome;
    [SerializeField]
    private UILabel _foodIncome;
    [SerializeField]
    private UILabel _workers;
    [SerializeField]
    private UILabel _buildings;
    [SerializeField]
    private UISprite _stationMarker;
    [SerializeField]
    private UISprite _starvingIndicator;
    [SerializeField]
    private UISprite _constructionIndicator;
    [SerializeField]
    private UILabel _constructionTurnsLeft;
    [SerializeField]
    private UIButton _visitButton;
    [SerializeField]
    private List<UIBuildingSlot> _stationBuildings;
    public UISprite[] squadsIcons;
    public UISprite squadgar;

    public UIGrid squadgrid;
    public UISprite[] hireIm;
    public UIGrid buildgrid;



    #region Private Fields

    /// <summary>
    /// Station passed to Initialize; OnButtonPressed reads its Position, so the button only works
    /// after Initialize has run.
    /// </summary>
    Station _context;
    /// <summary>
    /// Invoked before the map selection in OnButtonPressed; when it is null, as after Cleanup, the
    /// button only selects the station.
    /// </summary>
    Action _onClose = null;

    #endregion
    #region Public Methods
    public void Initialize(Station station, Action onClose)
    {
        _onClose = onClose;
        _context = station;

        // Localized names can contain line breaks, which are turned into spaces so the name stays
        // on one line.
        _name.text = GlobalSettings.Localization.LocalizeStationName(station.Position.SysName).Replace('\n',' ');
        List<string> tags = GlobalSettings.StationTags.TagsByStation(station.Position.SysName);
        // The marker colour comes from the station's first tag with its first character dropped,
        // so a tag "Xabc" looks up "abc"; the tag list must not be empty.
        _stationMarker.color = MapCore.MapColorPalette.GetMetroLineColor(tags[0].Remove(0,1));


        var incomeResources = station.UpkeepResources();

        // Zero is shown without a sign and keeps the label's current colour. A positive value gets
        // a "+" and the positive colour (5 gives "+5"). A negative value keeps its own minus sign
        // and gets the negative colour (-3 gives "-3").
        if (incomeResources.Money == 0)
        {
            _bulletsIncome.text = incomeResources.Money.ToString();
        }
        else if (incomeResources.Money > 0)
        {
            _bulletsIncome.text = "+" + incomeResources.Money.ToString();
            _bulletsIncome.color = MapCore.MapColorPalette.InterfaceColors.ResourcePositive;
        }
        else
        {
            _bulletsIncome.text = incomeResources.Money.ToString();
            _bulletsIncome.color = MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
        }

        // Food follows the money scheme; zero is caught first, so the >= test only ever sees
        // positive values.
        if (incomeResources.Food == 0)
        {
            _foodIncome.text = incomeResources.Food.ToString();
        }
        else if (incomeResources.Food >= 0)
        {
            _foodIncome.text = "+" + incomeResources.Food.ToString();
            _foodIncome.color = MapCore.MapColorPalette.InterfaceColors.ResourcePositive;
        }
        else
        {
            _foodIncome.text = incomeResources.Food.ToString();
            _foodIncome.color = MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
        }

        var workersCount = station.Workers.Count;
        var freeWorkersCount = station.FreeWorkers.Count;

        var buildingSlotsCount = station.Slots.Count;
        var freeSlotCount = station.FreeSlotCount;

        // Both labels read free/total, so 2 free workers out of 5 gives "2/5".
        _workers.text = freeWorkersCount + "/" + workersCount;
        _buildings.text = freeSlotCount + "/" + buildingSlotsCount;

        _starvingIndicator.gameObject.SetActive(station.IsStarving);

        // The first building that is not yet constructed is treated as the current construction.
        // Its BuildCooldown is shown as turns left, and the visit button is hidden while it is
        // pending.
        var currentBuilding = station.Buildings.FirstOrDefault(x => !x.IsConstucted);

        if (currentBuilding != null)
        {
            var timeLeft = currentBuilding.BuildCooldown;
            _constructionIndicator.gameObject.SetActive(true);
            _constructionTurnsLeft.text = GlobalSettings.Localization["ui-turns-left"] + " " + timeLeft;
            _visitButton.gameObject.SetActive(false);
        }
        else
        {
            _constructionIndicator.gameObject.SetActive(false);
            _visitButton.gameObject.SetActive(true);
        }

        GetSquads(station);
        GetHire(station);
        ShowBuildings(station);
    }

    private void NothingToHire()
    {
    }

    /// <summary>
    /// Fills slot views by index. Indices below the building count show that building, indices
    /// below the slot count show an empty slot, and the rest are hidden; with 2 buildings, 4 slots
    /// and 6 views this gives 2 filled, 2 free and 2 hidden. The grid is repositioned afterwards so
    /// hidden views leave no gaps.
    /// </summary>
    private void ShowBuildings(Station station)
    {
        var buildings = station.Buildings;
        for (var i = 0; i < _stationBuildings.Count; ++i)
        {
            if (i < buildings.Count)
            {
                _stationBuildings[i].gameObject.SetActive(true);
                _stationBuildings[i].PushContext(buildings[i]);
            }
            else if (i < station.Slots.Count)
            {
                _stationBuildings[i].gameObject.SetActive(true);
                _stationBuildings[i].MakeFree();
            }
            else
            {
                _stationBuildings[i].gameObject.SetActive(false);
            }
        }

        buildgrid.Reposition();
    }

    /// <summary>
    /// Walks each building's hireable units for the human player and gives each distinct avatar
    /// name one icon, filling hireIm from index 0. A unit whose avatar already appears as an icon's
    /// sprite name is skipped, so duplicates across buildings show once.
    /// </summary>
    public void GetHire(Station stat)
    {
        var arraycount = 0;

        foreach (var build in stat.Buildings)
        {
            var toHireUnits = build.GetHireUnits(MapCore.Map.GetHumanPlayer());

            foreach (var unit in toHireUnits)
            {
                var contains = false;

                foreach (var image in hireIm)
                {
                    if (image.spriteName == unit.AvatarName)
                        contains = true;
                }

                if (!contains)
                {
                    hireIm[arraycount].gameObject.SetActive(true);
                    hireIm[arraycount].spriteName = unit.AvatarName;
                    arraycount++;
                }          
            }
        }
    }

    /// <summary>
    /// Takes the human player's visible squads at this station; each named squad lights the icon at
    /// its index in that filtered sequence. The garrison icon is shown only when the garrison has
    /// units.
    /// </summary>
    public void GetSquads(Station stat)
    {
        var all = MapCore.Map.GetHumanPlayer().Squads.Where(x => x.IsVisible && x.CurrentStation == stat);

        if (stat.GetGarrison().Units.Count() > 0)
        {
            squadgar.gameObject.SetActive(true);
            squadgar.spriteName = "icon-player-squad-guard";
        }

        for (var i = 0; i < all.ToArray().Count(); i++)
        {
            if (all.ToArray()[i].SquadName != SquadNames.NONE)
            {
                squadsIcons[i].gameObject.SetActive(true);
                // The sprite name is the prefix plus the lowercased squad name.
                squadsIcons[i].spriteName = "icon-player-squad-" + all.ToArray()[i].SquadName.ToString().ToLower();
            }
        }

        squadgrid.Reposition();
    }

    /// <summary>
    /// The close callback runs first. The map then selects the station's position in a coroutine
    /// started on MapCore.Map rather than on this item, so it is not tied to this item's GameObject
    /// staying active.
    /// </summary>
    public void OnButtonPressed()
    {
        if (_onClose != null)
        {
            _onClose();
        }

        MapCore.Map.StartCoroutine(MapCore.Map.OnlySelectMapPoint(_context.Position, true));

    }
#endregion

    public void Cleanup()
    {
        _onClose = null;
    }
}

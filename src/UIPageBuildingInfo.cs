/*
 * Fills in a building information page, either for a building already standing on a station or for
 * one the player is about to construct. Initialize is the single entry point. It stores the
 * building and its original data, resets the hire sprites through NothingToHire, and lets
 * ChooseHireImages show the unit sprites tied to the building's system name. It then fills the
 * description, icon, name, bullet income and food income, switches buttons and panels, and
 * collects blocked actions into ErrorCodes. NothingToHire must run before ChooseHireImages,
 * because switch cases that show no sprites rely on that reset, and the static notenoughbullets
 * flag written on the construction path is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// The inspector-assigned label, sprite, button and panel references below are used without null
/// checks, so each must be set before Initialize runs.
/// </summary>
public class UIPageBuildingInfo : MonoBehaviour
{
    /// <summary>
    /// Icon sprite whose name comes from GlobalSettings.CreateBuildingIconName for the shown
    /// original.
    /// </summary>
    [SerializeField] private UISprite _icon;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _bulletsIncome;
    [SerializeField] private UILabel _foodIncome;
    [SerializeField] private UILabel _description;
    [SerializeField] private UIButton _buildButton;
    [SerializeField] private UIButton _backButton;
    [SerializeField] private UIButton _destroyButton;
    /// <summary>
    /// Panel shown only when the page previews a building not yet built; Initialize hides it for
    /// existing buildings.
    /// </summary>
    [SerializeField] private GameObject _buildInfo;
    /// <summary>
    /// Panel shown only for an existing building whose construction has not finished; it holds the
    /// remaining-turns label.
    /// </summary>
    [SerializeField] private GameObject _constructionProgress;
    [SerializeField] private UILabel _playerResources;
    [SerializeField] private UILabel _constrTime;
    [SerializeField] private UILabel _turnLeftTime;
    [SerializeField] private UILabel _price;
    /// <summary>
    /// Label on the stop/turn-on button; its text flips on the building's StopedByPlayer flag.
    /// </summary>
    [SerializeField] private UILabel _stopButtonLabel;
    /// <summary>
    /// Alternative description label shown instead of _description when the building has hire
    /// sprites; it receives the same parsed text.
    /// </summary>
    public UILabel descriptionhire;
    /// <summary>
    /// Five sprite slots filled from the first one onward by ChooseHireImages; each case sets a
    /// sprite name, then activates the slot.
    /// </summary>
    public UISprite Hire1;
    public UISprite Hire2;
    public UISprite Hire3;
    public UISprite Hire4;
    public UISprite Hire5;
    /// <summary>
    /// Table holding the hire sprites; it is repositioned after their activation changes so the
    /// visible slots are laid out again.
    /// </summary>
    public UITable CanHireTable;

    /// <summary>
    /// Static, so one value is shared by every page instance and outlives any of them; set true
    /// when the owner cannot pay for the previewed building, false when it can, and left untouched
    /// when an existing building is shown.
    /// </summary>
    public static bool notenoughbullets = false;

    /// <summary>
    /// The building being shown, or null when the page previews construction; set only by
    /// Initialize.
    /// </summary>
    public Building Building { get; private set; }
    /// <summary>
    /// Static data for the building kind; income, price, build time and requirement checks are all
    /// read from here.
    /// </summary>
    public BuildingOriginalData Original { get; private set; }

    /// <summary>
    /// Actions that carry at least one blocking constraint; Initialize replaces the list on each
    /// call, so entries from a previously shown building are dropped.
    /// </summary>
    public List<BuildingActionDefinition> ErrorCodes = new List<BuildingActionDefinition>();

    #region методы

    //поставить все картинки в дефолтное значение, отключить галаки
    private void NothingToHire()
    {
        // Hides every slot so that a page reused for another building keeps no sprites from the
        // previous one; Initialize calls this before ChooseHireImages.
        Hire1.gameObject.SetActive(false);
        Hire2.gameObject.SetActive(false);
        Hire3.gameObject.SetActive(false);
        Hire4.gameObject.SetActive(false);
        Hire5.gameObject.SetActive(false);
        descriptionhire.gameObject.SetActive(false);
        _description.gameObject.SetActive(true);
    }

    /// <summary>
    /// Swaps to the hire variant of the description; NothingToHire does the reverse swap.
    /// </summary>
    private void ChangeDescription()
    {
        descriptionhire.gameObject.SetActive(true);
        _description.gameObject.SetActive(false);
    }
    
    //при открытии страницы настройки зданий, проверка какие галочки ставить картинкам и включить их
    private void ChooseHireImages(BuildingOriginalData building)
    {
        // The non-premium switch has twelve extra leading cases, from armsworkshop to workshop_2.
        // From forpost onward the two switches list the same cases, so with IsPremium set those
        // twelve names reach the default case and show no sprites.
        if (!Constants.IsPremium)
        {
            // Matching uses the lower-cased SysName, so every case label must be lower-case; a
            // null SysName throws here.
            switch (building.SysName.ToLower())
            {
                case "armsworkshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-engineer";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "armsworkshop_2":
                    ChangeDescription();
                    Hire1.spriteName = "unit-engineer";
                    Hire2.spriteName = "unit-mage";
                    Hire1.gameObject.SetActive(true);
                    Hire2.gameObject.SetActive(true);
                    break;
                case "tunnellighting":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "storage":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fog";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "blacksmith":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegun";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "blacksmith_2":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegun";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-machinegun";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "biolab":
                    ChangeDescription();
                    Hire1.spriteName = "unit-botanist";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "tavern":
                    ChangeDescription();
                    Hire1.spriteName = "unit-knife";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "barracks":
                    ChangeDescription();
                    Hire1.spriteName = "unit-sniper";
                    Hire2.spriteName = "unit-machinegunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.gameObject.SetActive(true);
                    break;
                case "mercbase":
                    ChangeDescription();
                    Hire1.spriteName = "unit-spy";
                    Hire2.spriteName = "unit-poison";
                    Hire3.spriteName = "unit-flamethrower";
                    Hire1.gameObject.SetActive(true);
                    Hire2.gameObject.SetActive(true);
                    Hire3.gameObject.SetActive(true);
                    break;
                case "workshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "workshop_2":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire2.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    Hire2.gameObject.SetActive(true);
                    break;
                // Cases that only break keep the state NothingToHire left: no sprites and the
                // plain description visible.
                case "forpost":
                    break;
                case "forpost_smallstation":
                    break;
                case "forpost_mediumstation":
                    break;
                case "forpost_largestation":
                    break;
                case "extra_smith":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red1_watchpost":
                    break;
                case "red2cover_barricade":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red3cover_blockpost":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red4cover_firingpoint":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegun";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "red2ranged_recruiting":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red3ranged_shooting":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegunner";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "red4ranged_barracks":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegunner";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-sniper";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue1_tent":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "blue2support_canteen":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "blue3support_infirmary":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-fog";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "blue4support_dispensary":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-fog";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-mage";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue2melee_digger":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "blue3melee_catcher":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-beastmaster";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue4melee_flame":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-beastmaster";
                    Hire3.gameObject.SetActive(true);
                    Hire4.spriteName = "unit-flamethrower";
                    Hire4.gameObject.SetActive(true);
                    break;
                case "yellow1_storage":
                    break;
                case "yellow2bullets_shop":
                    break;
                case "yellow3bullets_market":
                    break;
                case "yellow4bullets_mall":
                    break;
                case "yellow2special_workshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "yellow3special_gunsshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-engineer";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "yellow4special_factory":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-engineer";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-spy";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "green1_hothouse":
                    break;
                case "green2mush_mfarm":
                    break;
                case "green3mush_teaplant":
                    break;
                case "green4mush_pigfarm":
                    break;
                case "green2acid_chemical":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "green3acid_warfare":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-poison";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "green4acid_biolab":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-poison";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-botanist";
                    Hire3.gameObject.SetActive(true);
                    break;
                // An unlisted name hides the slots and restores the plain description, the same
                // state Initialize set before the call.
                default:
                    NothingToHire();
                    break;
            }
        }
        else
        {
            // Premium branch: only the kinds also found in the later part of the other switch show
            // sprites.
            switch (building.SysName.ToLower())
            {
                case "forpost":
                    break;
                case "forpost_smallstation":
                    break;
                case "forpost_mediumstation":
                    break;
                case "forpost_largestation":
                    break;
                case "extra_smith":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red1_watchpost":
                    break;
                case "red2cover_barricade":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red3cover_blockpost":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red4cover_firingpoint":
                    ChangeDescription();
                    Hire1.spriteName = "unit-machinegun";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegun";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "red2ranged_recruiting":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "red3ranged_shooting":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegunner";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "red4ranged_barracks":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shotgunner";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-machinegunner";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-sniper";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue1_tent":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "blue2support_canteen":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "blue3support_infirmary":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-fog";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "blue4support_dispensary":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-fog";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-mage";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue2melee_digger":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "blue3melee_catcher":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-beastmaster";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "blue4melee_flame":
                    ChangeDescription();
                    Hire1.spriteName = "unit-fighter";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-knife";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-beastmaster";
                    Hire3.gameObject.SetActive(true);
                    Hire4.spriteName = "unit-flamethrower";
                    Hire4.gameObject.SetActive(true);
                    break;
                case "yellow1_storage":
                    break;
                case "yellow2bullets_shop":
                    break;
                case "yellow3bullets_market":
                    break;
                case "yellow4bullets_mall":
                    break;
                case "yellow2special_workshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "yellow3special_gunsshop":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-engineer";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "yellow4special_factory":
                    ChangeDescription();
                    Hire1.spriteName = "unit-shocker";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-engineer";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-spy";
                    Hire3.gameObject.SetActive(true);
                    break;
                case "green1_hothouse":
                    break;
                case "green2mush_mfarm":
                    break;
                case "green3mush_teaplant":
                    break;
                case "green4mush_pigfarm":
                    break;
                case "green2acid_chemical":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    break;
                case "green3acid_warfare":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-poison";
                    Hire2.gameObject.SetActive(true);
                    break;
                case "green4acid_biolab":
                    ChangeDescription();
                    Hire1.spriteName = "unit-syringe";
                    Hire1.gameObject.SetActive(true);
                    Hire2.spriteName = "unit-poison";
                    Hire2.gameObject.SetActive(true);
                    Hire3.spriteName = "unit-botanist";
                    Hire3.gameObject.SetActive(true);
                    break;
                default:
                    NothingToHire();
                    break;
            }
        }
        // Called after either switch, including when nothing was shown, so the table is laid out
        // again after every choice.
        CanHireTable.Reposition();
    }

    /// <summary>
    /// Turns the two-character sequence backslash-n, as stored in localized text, into a real line
    /// break followed by eight spaces of indent. For example, "Line\\nMore" becomes "Line", a
    /// newline and "        More". Text without the sequence is returned unchanged, and a null text
    /// throws on Contains.
    /// </summary>
    private string Parse(string text)
    {
        if (text.Contains("\\n"))
        {
            text = text.Replace("\\n", Environment.NewLine + "        ");
        }
        return text;
    }

    /// <summary>
    /// Builds the whole page; building is null for a construction preview and non-null for a
    /// standing building. original is dereferenced without checks from the description step onward,
    /// so it must be non-null. station is read for the owner's stations, and in a preview also for
    /// money, free slots and requirement checks.
    /// </summary>
    public void Initialize(Station station, BuildingOriginalData original, Building building = null)
    {
        Building = building;
        Original = original;

        // Reset first, because switch cases that show no sprites depend on this hidden state.
        NothingToHire();

        if (original != null)
        {
            ChooseHireImages(original);
        }

        // The short-description key is built from the original, looked up in the localization
        // table, then run through Parse to expand the stored line-break markers.
        _description.text = Parse(GlobalSettings.Localization[GlobalSettings.CreateBuildingShortDescription(original)]);
        // The parsed text has no markers left, so the hire label ends up with exactly the text of
        // _description.
        descriptionhire.text = Parse(_description.text);
        // Icon and localized name come from the original, not the building, so a preview and a
        // standing building of one kind look alike here.
        _icon.spriteName = GlobalSettings.CreateBuildingIconName(original);
        _name.text = GlobalSettings.Localization.LocalizeString(original.LocalKey);

        // Because && binds tighter than ||, a dash is shown when an existing building is inactive,
        // when the original has no production additions, or when the bullet amount is below 0.5 in
        // magnitude. A preview with a null building skips the first test.
        if (building != null && !building.IsActive || original.ProductionAdditions == null || Math.Abs(original.ProductionAdditions.Money) < 0.5f)
        {
            _bulletsIncome.text = "-" ;
            _bulletsIncome.color = Color.black;
        }
        else
        {
            // The cast truncates toward zero: Money 2.9 shows "+2", and Money -3.7 shows "-3" in
            // the negative colour.
            var income = (int)original.ProductionAdditions.Money;
            var str = income.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Only positive values get an explicit plus; negatives already carry their minus sign
            // from ToString.
            if (original.ProductionAdditions.Money > 0f)
                str = "+" + str;

            _bulletsIncome.text = str;
            _bulletsIncome.color = original.ProductionAdditions.Money > 0f ? ColorPalet.Instance.JournalColors.PositiveIncome : ColorPalet.Instance.JournalColors.NegativeIncome;
        }


        // For a standing building, food is the building's production minus one per tenant in
        // Arendators.
        if (building != null)
        {
            // Each tenant costs one food, so the starting value is the negated tenant count.
            var occupied = building.Arendators.Count;

            var foodChange = -1*occupied;

            // Food counts only when the building is active and has production additions, and the
            // float is truncated. For example, 3 tenants and Food 5.0 on an active building give 5
            // - 3 = +2; the same building inactive gives -3.
            var food  = building.Original.ProductionAdditions != null && building.IsActive? (int)building.Original.ProductionAdditions.Food : 0;

            foodChange += food;


            // A net zero shows a dash in black, matching the bullets label.
            if (foodChange == 0)
            {
                _foodIncome.text = "-";
                _foodIncome.color = Color.black;
            }
            else
            {
                var str = foodChange.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (foodChange > 0)
                    str = "+" + str;

                _foodIncome.text = str;
                _foodIncome.color = foodChange > 0 ? ColorPalet.Instance.JournalColors.PositiveIncome : ColorPalet.Instance.JournalColors.NegativeIncome;
            }
        }
        else
        {
            // A preview has no tenants; CountWorkers returns 0 here.
            var occupied = this.CountWorkers(original);
            var foodChange = -1 * occupied;

            var food = original.ProductionAdditions != null ? (int)original.ProductionAdditions.Food : 0;

            // A positive worker count would show only the worker cost and ignore Food. With a
            // count of 0, the label shows the truncated Food, so Food 4.6 becomes "+4".
            foodChange = occupied > 0 ? foodChange : food;
            
            if (foodChange == 0)
            {
                _foodIncome.text = "-";
                _foodIncome.color = Color.black;
            }
            else
            {
                var str = foodChange.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (foodChange > 0)
                    str = "+" + str;

                _foodIncome.text = str;
                _foodIncome.color = foodChange > 0 ? ColorPalet.Instance.JournalColors.PositiveIncome : ColorPalet.Instance.JournalColors.NegativeIncome;
            }
        }
        
        // A fresh list per call; the constraint checks below refill it for this page only.
        ErrorCodes = new List<BuildingActionDefinition>();

        // Если это отображение построенного здания, кнопка "Назад" отправляет на станцию
        // иначе (отображение окна строительства) кнопка "Назад" отправляет на страницу построек
        if (building != null)
        {
            // Existing building: the construction preview widgets are not needed.
            _buildButton.gameObject.SetActive(false);
            _buildInfo.gameObject.SetActive(false);

            // Finished buildings get the back button and, unless a forpost, the destroy button.
            // Buildings still under construction hide both and show the remaining turns instead.
            if (building.IsConstucted)
            {
                _constructionProgress.gameObject.SetActive(false);

                // Forposts never show a destroy button on this page.
                if (!original.IsForpost())
                {
                    _destroyButton.gameObject.SetActive(true);
                }
                else
                {
                    _destroyButton.gameObject.SetActive(false);
                }
                _backButton.gameObject.SetActive(true);
            }
            else
            {
                _constructionProgress.gameObject.SetActive(true);
                _backButton.gameObject.SetActive(false);
                _destroyButton.gameObject.SetActive(false);
                // The localized template is filled with BuildCooldown as its first format
                // argument.
                _turnLeftTime.text = string.Format(GlobalSettings.Localization.LocalizeString("ui-construction-ltime-left"), building.BuildCooldown.ToString());
            }

            // Demolish and stop definitions collect constraint keys; each goes into ErrorCodes
            // only when it ends with at least one key.
            var demolish = new BuildingActionDefinition
            {
                Action = BuildingAction.Demolish
            };

            var stop = new BuildingActionDefinition
            {
                Action = BuildingAction.OnOffSwitch
            };

            // A forpost can never be stopped.
            if (building.Original.IsForpost())
            {
                stop.Constraints.Add("error_unable_to_stop_forpost");

                // A forpost cannot be demolished while its owner holds one station or fewer.
                if (station.Owner.Stations.Count <= 1)
                {
                    demolish.Constraints.Add("error_unable_to_demolish_last_forpost");
                }
            }
            else
            {
                // A non-forpost building cannot be stopped when its original has workers, or while
                // it is still under construction; both keys may be added together.
                if (building.Original.Workers > 0)
                {
                    stop.Constraints.Add("error_unable_to_stop_living_building");
                }
                
                if (!building.IsConstucted)
                {
                    stop.Constraints.Add("error_unable_to_stop_while_construct");
                }
            }


            // The order of adding fixes the order of entries: demolish first, then stop.
            if (demolish.Constraints.Count > 0)
                ErrorCodes.Add(demolish);

            if (stop.Constraints.Count > 0)
                ErrorCodes.Add(stop);

            // The button reads turn on when the player stopped the building, and stop otherwise.
            if (building.StopedByPlayer)
                _stopButtonLabel.text = GlobalSettings.Localization.LocalizeString("ui_button_turnOn");
            else
                _stopButtonLabel.text = GlobalSettings.Localization.LocalizeString("ui_button_stop");

            // For non-forposts the destroy button is greyed out whenever demolish carries a
            // constraint; for forposts it was already hidden above.
            if (!original.IsForpost())
            {
                _destroyButton.isEnabled = demolish.Constraints.Count < 1;
            }
        }
        else
        {
            // Preview path: build button, info panel and back button are visible; destroy and
            // progress are hidden.
            _buildButton.gameObject.SetActive(true);
            _destroyButton.gameObject.SetActive(false);
            _backButton.gameObject.SetActive(true);
            _constructionProgress.gameObject.SetActive(false);
            _buildInfo.gameObject.SetActive(true);

            // Shows the owner's current money next to the price so the two can be compared.
            _playerResources.text = station.Owner.Resources.Money.ToString();
            _price.text = original.ResourceReq.Money.ToString();
            _constrTime.text = string.Format(GlobalSettings.Localization.LocalizeString("ui-construction-total-time"), original.BuildTime.ToString());

            var construct = new BuildingActionDefinition
            {
                Action = BuildingAction.Construct
            };

            // CheckResourceReq decides affordability; its result is mirrored both into the static
            // notenoughbullets flag and into an error_no_money constraint.
            if (!original.CheckResourceReq(station.Owner))
            {
                notenoughbullets = true;
                construct.Constraints.Add("error_no_money");
            }
            else
            {
                notenoughbullets = false;
            }

            // Per-player and per-station count limits each add their own key, so several keys can
            // pile up on the one construct definition.
            if (!original.CheckCountPerPlayerRequirement(station))
                construct.Constraints.Add("error_count_per_player_reached");

            if (!original.CheckCountPerStationRequirement(station))
                construct.Constraints.Add("error_count_per_station_reached");

            // Если речь не о обновлении существующего, а об отстройке нового здания, но на текущей станции нет свободных слотов для этого строения - блочим кнопку постройки.
            if (original.ConstructionType != ConstructionType.upgrade && station.GetFreeSlot() == null)
            {
                // Only the free-slot check hides the build button; the other constraints leave it
                // visible and are reported only through ErrorCodes.
                _buildButton.gameObject.SetActive(false);
                construct.Constraints.Add("error_no_free_slots");
            }

            // Any unfinished building on the station blocks a new construction, whatever its kind.
            if (station.Buildings.Any(x => !x.IsConstucted))
                construct.Constraints.Add("error_another_construction_in_progress");

            // construct is added only if some check failed, so an empty ErrorCodes on this path
            // means all the checks above passed.
            if (construct.Constraints.Count > 0)
                ErrorCodes.Add(construct);
        }
    }

    /// <summary>
    /// Returns 0 for any input, so the preview food logic in Initialize shows the original's Food.
    /// </summary>
    private int CountWorkers(BuildingOriginalData buildiing)
    {
        var occupied = 0;
        return occupied;
    }

    #endregion
}

/*
 * Fills a unit detail panel from a UnitContext and turns its one action button into a hire or
 * dismiss command. OnInitialized must run first: it stores the context, writes every stat label,
 * badge and experience bar, and reads the context's errors to decide whether the button is enabled
 * and whether a click goes ahead. ActionButtonClick later uses that stored context. It raises
 * UnitHire at once, but for a dismiss it opens a yes/no dialog and raises UnitDismiss only on a
 * yes. Cleanup drops both subscribers.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Globalization;


public class TabUnitInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel _level;
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _health;
	[SerializeField]
	private UILabel _initiative;
	[SerializeField]
	private UILabel _evasion;
	[SerializeField]
	private UILabel _accuracy;
	[SerializeField]
	private UILabel _actionPoints;
	[SerializeField]
	private UILabel _resPhysical;
	[SerializeField]
	private UILabel _resFire;
	[SerializeField]
	private UILabel _resLigtning;
	[SerializeField]
	private UILabel _resPoison;
	[SerializeField]
	private UILabel _movementType;
	[SerializeField]
	private UILabel _exp;
	[SerializeField]
	private UIProgressBar _expProgressBar;
	[SerializeField]
	private UILabel _story;
	[SerializeField]
	private UIButton _actionButton;
	[SerializeField]
	private UILabel _actionButtonText;
	[SerializeField]
	private UILabel _actionButtonError;
	[SerializeField]
	private UISprite _actionButtonSprite;

	public Action<UnitData> UnitHire;
	public Action<UnitData> UnitDismiss;

	private UnitContext _contextArg;

	public GameObject Gold;
	public GameObject Silver;

	/// <summary>
	/// Decides in ActionButtonClick between running the action and showing the "NotEnoughBullets"
	/// interface; only the error branch of OnInitialized changes it.
	/// </summary>
	private bool _canhire = true;

	public void OnInitialized(UnitContext arg)
	{
		_contextArg = arg;
		var unit = arg.Unit;

		Gold.SetActive(false);
		Silver.SetActive(false);
		_actionButton.gameObject.SetActive(true);
		// The name is checked case-insensitively, so "Silver" also matches. A gold or silver unit
		// shows its badge with the button hidden, and the switch below never shows the button
		// again.
		if (unit.Name.ToLower().Contains("gold"))
		{
			Gold.SetActive(true);
			_actionButton.gameObject.SetActive(false);
		}
		if (unit.Name.ToLower().Contains("silver"))
		{
			Silver.SetActive(true);
			_actionButton.gameObject.SetActive(false);
		}

		_level.text = GlobalSettings.Localization["ui-level"] + " " + unit.Level.ToString(CultureInfo.InvariantCulture);
		_icon.spriteName = unit.UnitOriginalData.AvatarName.ToLower();
		
		_health.text = string.Format("{0} / {1}",unit.Health, unit.MaxHealth);
		_initiative.text = unit.Initiative.ToString(CultureInfo.InvariantCulture);
		_evasion.text = unit.Evasion.ToString(CultureInfo.InvariantCulture) + "%";
		_accuracy.text = unit.Accuracy.ToString(CultureInfo.InvariantCulture) + "%";

		FillResistance(_resPhysical, unit.PhysicResistance);
		FillResistance(_resFire, unit.FireResistance);
		FillResistance(_resLigtning, unit.ElectricResistance);
		FillResistance(_resPoison, unit.PoisonResistance);

		_movementType.text = GlobalSettings.Localization[Constants.Strings.CreateMovementKey(unit.MovementType)];
		FillExp(_exp, _expProgressBar, unit);

		_story.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateUnitStoryKey(unit));

		// Any action not listed here leaves the button as set above.
		switch (arg.Action)	
		{
		case UnitAction.Hire:
			_actionButtonText.text =  GlobalSettings.Localization.LocalizeString("ui_button_hire");
            _actionButtonSprite.spriteName = "ui-panel-green";
			break;
		case UnitAction.Dismiss:
			_actionButtonText.text = GlobalSettings.Localization.LocalizeString("ui_button_dismiss");
            _actionButtonSprite.spriteName = "ui-panel-red";
			break;
		case UnitAction.ReadOnly:
			_actionButton.gameObject.SetActive(false);
			_actionButtonError.gameObject.SetActive(false);
			break;
		}

		// Only the first error is shown.
		if ((arg.Errors != null) && (arg.Errors.Count != 0))
		{
			_actionButton.isEnabled = false;
			string error = arg.Errors[0];
			string messageEnd = string.Empty;
			// This error carries a faction as "key*Faction". The text before '*' is the
			// localization key, and the part after it is parsed as a Faction enum name whose
			// localized name is added after a space.
			if (error.StartsWith("no_reputation_for_hire"))
			{
				string[] errorParts = error.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
				error = errorParts[0];
				messageEnd = " " + GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey((Faction)Enum.Parse(typeof(Faction), errorParts[1])));
			}
			_actionButtonError.text = GlobalSettings.Localization.LocalizeString(error) + messageEnd;

            // A money error still leaves the button clickable and shows no text, but the click
            // then opens the not-enough interface instead of acting.
            if (error.Contains("no_money"))
            {
                _canhire = false;
                _actionButton.isEnabled = true;
                _actionButtonError.text = string.Empty;
            }
            else
            {
                _canhire = true;
            }
		}
		else
		{
			_actionButton.isEnabled = true;
			_actionButtonError.text = string.Empty;
		}
	}


	/// <summary>
	/// Shows experience against the target for the next level. XpLvls holds one target per level,
	/// so with 4 entries maxLevel is 5. A level 2 unit then uses XpLvls[1] as its target, and a
	/// level 5 unit uses its own xp, which fills the bar.
	/// </summary>
	private void FillExp(UILabel exp, UIProgressBar progress, UnitData unit)
	{
		int xp = unit.XmlData.Exp;
		int maxLevel =  unit.UnitOriginalData.XpLvls.Count + 1;
		int levelXP = xp;

		if (unit.Level < maxLevel)
		{
			levelXP = unit.UnitOriginalData.XpLvls[unit.Level - 1];
		}

		//other wise thay are already at max level
		exp.text = string.Format("{0} / {1}",xp,levelXP);
		progress.value = xp / (float) levelXP;
	}

	/// <summary>
	/// The cast truncates toward zero, so -12.7 prints "-12%". A value such as -0.4 prints "0%" but
	/// still takes the negative color, because the check uses the float.
	/// </summary>
	private void FillResistance(UILabel label, float value)
	{
		label.text = (int)value + "%";

		if (value < 0)
		{
			label.color = ColorPalet.Instance.JournalColors.NegativeIncome;
		}
		else
		{
			label.color = ColorPalet.Instance.JournalColors.PositiveIncome;
		}
	}

	public void ActionButtonClick()
	{
        if (_canhire)
        {
            switch (_contextArg.Action)
            {
                case UnitAction.Hire:
                    if (UnitHire != null) UnitHire(_contextArg.Unit); break;
                case UnitAction.Dismiss:
                    WaitForConfurm(); break;
            }
        }
        else
        {
            MapCore.InterfaceManager.ShowInterface("NotEnoughBullets");
        }
	}

    /// <summary>
    /// Dismissal waits for a confirmation dialog. Its buttons are localized "no" then "yes", and
    /// the handler raises UnitDismiss only when the clicked label matches the localized yes,
    /// ignoring case.
    /// </summary>
    public void WaitForConfurm()
    {
        var dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI> (false);
		string confurmString = GlobalSettings.Localization.LocalizeString("ui-yes");
        dialog.Initialize(String.Empty, 
                      GlobalSettings.Localization.LocalizeString("dilog_window_confurm"),
                      new string[] { GlobalSettings.Localization.LocalizeString("ui-no"), confurmString });
        dialog.OnButtonClick += (confurmation) =>  
        { 
            if (confurmation.Equals(confurmString, StringComparison.OrdinalIgnoreCase))
            {
                if (UnitDismiss != null)
                {
                    UnitDismiss(_contextArg.Unit);
                }
            }
        };
    }

	/// <summary>
	/// Drops subscribers so a reused panel doesn't invoke handlers from an earlier owner.
	/// </summary>
	public void Cleanup()
	{
		UnitHire = null;
		UnitDismiss = null;
	}
}

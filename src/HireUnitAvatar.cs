/*
 * Avatar for a unit offered for hire. It shows the unit's localized name, a salary line and the
 * hire cost for the unit's current level, and it keeps the hire offer in HireInfo until Clear
 * runs.
 */
using UnityEngine;

public class HireUnitAvatar : UnitAvatar
{
    public UnitToHire HireInfo { get; private set; }
    [SerializeField] private UILabel _unitName;
    [SerializeField] private UILabel _salary;
    [SerializeField] private UILabel _hireCost;

    public void Initialize(UnitData unit, UnitToHire hireInfo)
    {
        // Base initialization runs first, with the visibility flag set to true.
        Initialize(unit, true);
        HireInfo = hireInfo;
    }

    public override void Refresh()
    {
        base.Refresh();
        _unitName.text = GlobalSettings.Localization.LocalizeString(Unit.UnitOriginalData.LocalizationKey);

        _salary.text = GlobalSettings.Localization.LocalizeString("unit-salary") + " " +
                       Unit.UnitOriginalData.Salary;
        // HireCost is indexed by Level, so it needs an entry for every level a hireable unit can
        // have.
        _hireCost.text = Unit.UnitOriginalData.HireCost[Unit.Level].ToString();
    }

    public override void Clear()
    {
        base.Clear();
        HireInfo = null;
        _salary.text = string.Empty;
        _unitName.text = string.Empty;
        _hireCost.text = string.Empty;
    }
}

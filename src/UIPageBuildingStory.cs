/*
 * Fills a paper page for one building with its localized name, localized story text and image
 * sprite, all resolved through GlobalSettings from the building data when the page is initialized.
 */
using UnityEngine;

public class UIPageBuildingStory : UIPaperPage<BuildingOriginalData>
{
    #region SerializeField

    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _story;
    [SerializeField] private UISprite _image;

    #endregion

    #region методы

    protected override void OnInitialized(BuildingOriginalData building)
    {
        var localizationKey = GlobalSettings.CreateBuildingStoryKey(building);
        _name.text = GlobalSettings.Localization.LocalizeString(building.LocalKey);
        _story.text = GlobalSettings.Localization.LocalizeString(localizationKey);
        _image.spriteName = GlobalSettings.CreateBuildingImageName(building);
    }

    /// <summary>
    /// The empty body leaves the labels and sprite showing the last building until OnInitialized
    /// overwrites them.
    /// </summary>
    public override void Cleanup() { }

    #endregion
}

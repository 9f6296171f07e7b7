/*
 * Shows a quest window in one of four modes: start offer, preview, completed or failed. Initialize
 * records the quest, mode and depth, and may open the dialog at once. It then fills the title and
 * overview, the numbered tasks, the rewards and the buttons in sequence, and finally sets the tab
 * panel depths. Confirm and decline report the player's choice through OnQuestDesided. The two tab
 * handlers swap which of the target and reward panels draws on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestInfoPanelNGUI : MonoBehaviour
{
    const string _failLocalKey = "quest-fail-title-key";
    const string _succseedLocalKey = "quest-succseed-title-key";

    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _shortOverview;

    [SerializeField]
    private UIButton _buttonConfurm;
    [SerializeField]
    private UIButton _buttonReject;
    [SerializeField]
    private UIButton _buttonDialog;
    [SerializeField]
    private UIButton _buttonClose;

    [SerializeField]
    private Transform _unitAnchor;

    [SerializeField]
    private List<UILabel> _tasksLabels;
    [SerializeField]
    private UIGrid _rewardGrid;

    [SerializeField]
    private GameObject _singleReward;
    [SerializeField]
    private UIPanel _targetPannel;
    [SerializeField]
    private UIPanel _rewardPannel;

    [SerializeField]
    private RewardView _unitReward;

    [SerializeField]
    private UIButton _bookstoreButton;

    private Quest _quest;
    private ViewType _viewType;
    /// <summary>
    /// Set to the given depth plus 2. The front tab panel gets this value and the other gets one
    /// less, so depth 10 gives 12 and 11, both above the caller.
    /// </summary>
    private int _viewDepth;


    public GameObject QuestPassedImage;
    public GameObject QuestPassedImage2;
    public GameObject QuestPassedImage3;
    public Color greencolor;
    public UILabel RewardLabel;

    public event Action<bool, Quest> OnQuestDesided;

    public enum ViewType
    {
        Start,
        Preview,
        Comlete,
        Failed
    }

    public void Initialize(Quest quest, ViewType viewType, int depth)
    {
        _viewType = viewType;
        _quest = quest;
        _viewDepth = depth + 2;

        // Enabled only when the quest has at least one dialog entry and every entry has a
        // non-empty key.
        _buttonDialog.isEnabled = quest.QuestDialogDatas.Count > 0
                                  && quest.QuestDialogDatas.All(x => !string.IsNullOrEmpty(x.LocalKey));

        // On a start offer with a usable dialog, the dialog opens immediately, before the panel
        // contents are filled.
        if (_viewType == ViewType.Start && _buttonDialog.isEnabled)
        {
            OnDialogPush();
        }

        SetOverviewDatas(quest);
        SetTaskDatas(quest);
        SetRewards(quest);
        SetButtons(quest);

        // Completed quests play the reward label animation; other modes hide the three passed
        // images. Every mode ends with the targets tab in front.
        if (_viewType == ViewType.Comlete)
        {
            RewardLabelAnim();
            OnTargetRabClick();
        }
        else
        {
            QuestPassedImage.SetActive(false);
            QuestPassedImage2.SetActive(false);
            QuestPassedImage3.SetActive(false);
            OnTargetRabClick();
        }

        // In start and preview modes, a quest whose system name contains "bookstore" in any case
        // shows the bookstore button in place of the close button. Other modes leave both buttons
        // as SetButtons left them.
        var isPaneMode = _viewType == ViewType.Start || _viewType == ViewType.Preview;
        var isBookStore = quest.SystemName.ToLower().Contains("bookstore");
        if (isPaneMode && isBookStore)
        {
            _bookstoreButton.gameObject.SetActive(true);
            _buttonClose.gameObject.SetActive(false);
        }
        else if (isPaneMode)
        {
            _bookstoreButton.gameObject.SetActive(false);
        }
    }

    private void RewardLabelAnim()
    {
        gameObject.GetComponent<Animator>().Play("rewardlabel.QuestRewardAnim");

    }

    private void SetOverviewDatas(Quest quest)
    {
        if (_viewType == ViewType.Comlete)
        {
            _title.color = MapCore.MapColorPalette.InterfaceColors.ResourcePositive;
        }
        else if (_viewType == ViewType.Failed)
        {
            _title.color = MapCore.MapColorPalette.InterfaceColors.ResourceNegative;
        }
        else
        {
            _title.color = Color.white;
        }

        _title.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateQuestNameKey(quest));

        // The overview text is picked by mode; start and preview share the start text.
        if (_viewType == ViewType.Preview || _viewType == ViewType.Start)
        {
            _shortOverview.text = GlobalSettings.Localization.LocalizeString(quest.LocaleKeyStart);
        }
        else if (_viewType == ViewType.Comlete)
        {
            _shortOverview.text = GlobalSettings.Localization.LocalizeString(quest.LocaleKeySucceeded);
        }
        else if (_viewType == ViewType.Failed)
        {
            _shortOverview.text = GlobalSettings.Localization.LocalizeString(quest.LocaleKeyFailed);
        }
    }

    /// <summary>
    /// Each label gets a 1-based "n. " prefix; labels beyond the target count are blanked, and
    /// targets beyond the label count are not shown. Arguments are evaluated against the quest's
    /// DataContext and formatted into the whole text, so "Kill {0} rats" with 3 becomes "1. Kill 3
    /// rats". The green colour is only ever set here, never reset.
    /// </summary>
    private void SetTaskDatas(Quest quest)
    {
        var questTargets = quest.QuestTargets;

        for (var i = 0; i < _tasksLabels.Count; i++)
        {
            if (i >= questTargets.Count)
            {
                _tasksLabels[i].text = string.Empty;
                continue;
            }
            var targetData = questTargets[i];
            var labelText = (i + 1) + ". " + GlobalSettings.Localization.LocalizeString(targetData.LocalKey);
            if (targetData.Args.Count > 0)
            {
                var args = targetData.Args.Select(x => x.Value(quest.DataContext));
                labelText = string.Format(labelText, args.Cast<object>().ToArray());
            }
            _tasksLabels[i].text = labelText;
            if (targetData.SuccessCondition.Check(quest.DataContext))
            {
                _tasksLabels[i].color = greencolor;
            }
        }
    }

    private void SetRewards(Quest quest)
    {
        // Old reward views are deactivated before Destroy because Destroy takes effect only at the
        // end of the frame.
        var gridChilds = _rewardGrid.GetChildList();
        foreach (var child in gridChilds)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }

        // Copying into a new list means removing the unit reward below does not alter
        // quest.QuestRewards.
        var rewards = new List<QuestReward>();

        rewards.AddRange(quest.QuestRewards);

        // The reward panel becomes invisible when the quest has no rewards.
        _rewardPannel.alpha = rewards.Count > 0 ? 1 : 0;
        // Only the first unit reward gets the dedicated view; it is removed so it is not also
        // added to the grid.
        var unitReward = rewards.FirstOrDefault(x => x.Reward == QuestReward.RewardType.Unit);

        if (unitReward != null)
        {
            Debug.Log("has unit");
            _unitReward.gameObject.SetActive(true);
            _unitReward.Initalize(unitReward);
            rewards.Remove(unitReward);
        }
        else
        {
            _unitReward.gameObject.SetActive(false);
        }

        // Sorting is by the RewardType enum's order.
        rewards = rewards.OrderBy(x => x.Reward).ToList();

        var counter = 0;

        bool HasFood = false, HasMoney = false;

        foreach (var reward in rewards)
        {
            if (reward.Reward == QuestReward.RewardType.Food) HasFood = true;
            if (reward.Reward == QuestReward.RewardType.Money) HasMoney = true;

            var rewardObj = NGUITools.AddChild(_rewardGrid.gameObject, _singleReward.gameObject);
            var rewardView = rewardObj.GetComponent<RewardView>();
            rewardView.Initalize(reward);

            counter++;
        }

        // The animator state follows reward content: "one" if any food reward exists, otherwise
        // "two" if any money reward exists, otherwise "three".
        if (HasFood)
        {
            gameObject.GetComponent<Animator>().Play("one");
        }
        else if (HasMoney)
        {
            gameObject.GetComponent<Animator>().Play("two");
        }
        else
        {
            gameObject.GetComponent<Animator>().Play("three");
        }

        _rewardGrid.Reposition();
    }

    /// <summary>
    /// Raises the decision event with true for confirm; OnDecline raises it with false. Nothing
    /// happens when no handler is attached.
    /// </summary>
    public void OnConfurmPush()
    {
        if (OnQuestDesided != null)
        {
            OnQuestDesided(true, _quest);
        }
    }

    public void OnDecline()
    {
        if (OnQuestDesided != null)
        {
            OnQuestDesided(false, _quest);
        }
    }

    public void OnDialogPush()
    {       
        // In campaign 1, once the tutorial counter is above 1, the tutorial is flagged to repeat
        // the dialog.
        if ((MenuLoader.CampaignIndex == 1) && (GlobalTutorial.tutorialcount > 1))
        {
            GlobalTutorial.repeatdialog = true;
        }
        // The dialog is only initialized when ShowInterface returns a panel.
        var dialogPannel = MapCore.InterfaceManager.ShowInterface<QuestDialogPannel>(false);    
        if (dialogPannel != null)
        {
            dialogPannel.Initialize(_quest.QuestDialogDatas);    
        }
 
    }

    private void SetButtons(Quest quest)
    {
        // Confirm and reject appear only for a non-story quest in start mode; every other case
        // shows the dialog and close buttons instead.
        if (quest.PlaceType == ActivityPlaceType.StoryQuest || _viewType != ViewType.Start)
        {
            _buttonConfurm.gameObject.SetActive(false);
            _buttonReject.gameObject.SetActive(false);
            _buttonDialog.gameObject.SetActive(true);
            _buttonClose.gameObject.SetActive(true);
        }
        else
        {
            _buttonConfurm.gameObject.SetActive(true);
            _buttonReject.gameObject.SetActive(true);
            _buttonDialog.gameObject.SetActive(false);
            _buttonClose.gameObject.SetActive(false);
        }
    }

    public void OpenBookstore()
    {
        MapCore.InterfaceManager.ShowInterface<BookStoreWindows>(true);
    }

    public void OnTargetRabClick()
    {
        _targetPannel.depth = _viewDepth;
        _rewardPannel.depth = _viewDepth - 1;
    }

    /// <summary>
    /// Besides bringing the reward panel to the front, this resets the reward label animator to its
    /// Default state.
    /// </summary>
    public void OnPewardRabClick()
    {
        gameObject.GetComponent<Animator>().Play("rewardlabel.Default");
        _rewardPannel.depth = _viewDepth;
        _targetPannel.depth = _viewDepth - 1;
    }
}

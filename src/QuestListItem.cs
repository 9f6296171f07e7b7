/*
 * Shows one quest as a list entry: its localized name, colored by story or side placement, a new
 * marker for Start-view entries, and V activated when the quest already succeeds. Clicks are
 * passed to QuestClick subscribers unless the entry is in the Comlete view, and Initialize must
 * run first so Quest and View are set.
 */
using System;
using UnityEngine;

public class QuestListItem : MonoBehaviour
{     
    [SerializeField]
    private UILabel _questName;

    [SerializeField]
    private GameObject _newIndicator;

    [SerializeField]
    private Color _storyColor;
    [SerializeField]
    private Color _sideColor;

    public event Action<QuestListItem> QuestClick;

    public Quest Quest { get; private set; }

    public QuestInfoPanelNGUI.ViewType View { get; private set; }

    #region Unity's methods

    void Start()
    {
 
    }
    #endregion

    void Update()
    {            
 
    }

    public GameObject V;
    public void Initialize(Quest quest, QuestInfoPanelNGUI.ViewType viewType, int counter)
    {
        this.Quest = quest;
        View = viewType;
        _questName.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateQuestNameKey(this.Quest));
        // The marker is hidden for every view but Start, so a re-initialized item also resets it.
        _newIndicator.gameObject.SetActive(viewType == QuestInfoPanelNGUI.ViewType.Start);
        if (Quest.CheckSuccess())
        {
            V.SetActive(true);
        }
        if (Quest.PlaceType == ActivityPlaceType.StoryQuest)
        {
            _questName.color = _storyColor;
        }
        else
        {
            _questName.color = _sideColor;
        }

        // Names the GameObject after the counter; a counter of 3 gives "3".
        name = counter.ToString();
    }

    public void OnButtonClick()
    {
        // The null check skips the call when nobody subscribed, and Comlete entries ignore clicks.
        if (QuestClick != null && View != QuestInfoPanelNGUI.ViewType.Comlete)
        {
            QuestClick(this);
        }        
    }

    public void Clear()
    {
        // Drops every subscriber, so later clicks reach no earlier handler.
        QuestClick = null;
    }
}

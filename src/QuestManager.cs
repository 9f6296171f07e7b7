/*
 * Drives quest progress on the map. Load copies quest definitions from the database and applies
 * saved states. The Handle methods feed turns, unit deaths and station captures to active quests'
 * triggers, then re-evaluate states. CheckQuests repeats UpdateStates until nothing changes; each
 * pass starts, offers, succeeds or fails quests and queues every start or finish in _changes.
 * FireActiveQuestsChanged shows those changes one overview window at a time, chaining through the
 * window's close event. Save packs the global context, signs and per-quest progress into
 * QuestSaveData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestManager
{
    private List<Quest> _quests = new List<Quest>();
    /// <summary>
    /// Quest view changes waiting to be shown, taken oldest first.
    /// </summary>
    private List<KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>> _changes = new List<KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>>();
    /// <summary>
    /// Set while CheckQuests runs; it blocks re-entering CheckQuests and makes
    /// FireActiveQuestsChanged return early.
    /// </summary>
    private bool _checking;

    public LocalDataContext DataContext { get; private set; }

    public List<QuestSign> Signs { get; private set; }

    /// <summary>
    /// These lists are rebuilt by filtering on state at each access, so a loop over one is
    /// unaffected by state changes made during it.
    /// </summary>
    public List<Quest> ActiveQuests => _quests.Where(x => x.State == QuestState.Active).ToList();

    public List<Quest> PassedQuests => _quests.Where(x => x.State == QuestState.Succeeded || x.State == QuestState.Failed).ToList();

    public List<Quest> SideQuests => _quests.Where(x => x.State == QuestState.Offered).ToList();

    public void Load(QuestSaveData saveData)
    {
        saveData = saveData ?? new QuestSaveData();
        _quests = GameCore.DataBase.Quests.ToList();
        DataContext = saveData.GlobalContext ?? new LocalDataContext();
        Signs = saveData.Signs ?? new List<QuestSign>();

        // Progress from all three saved lists is applied alike; null lists are skipped and entries
        // naming no known quest are ignored.
        foreach (QuestProgress progress in new[] { saveData.ActiveQuests, saveData.PassedQuests, saveData.SideQuests }.Where(x => x != null).SelectMany(x => x))
        {
            Quest quest = GetQuest(progress.SystemName);

            if (quest != null)
            {
                quest.State = progress.State;
                quest.DataContext = progress.DataContext ?? new LocalDataContext();
            }
        }

        // The turn number goes into the global context before the first state check.
        DataContext.SetValue("turn", MapCore.Map.TurnNumber);
        // Load only queues changes; nothing is shown until FireActiveQuestsChanged is called.
        CheckQuests();
    }

    public QuestSaveData Save()
    {
        return new QuestSaveData
        {
            GlobalContext = DataContext,
            Signs = Signs,
            ActiveQuests = ActiveQuests.Select(x => new QuestProgress(x)).ToList(),
            PassedQuests = PassedQuests.Select(x => new QuestProgress(x)).ToList(),
            SideQuests = SideQuests.Select(x => new QuestProgress(x)).ToList()
        };
    }

    public void HandleTurn()
    {
        DataContext.SetValue("turn", MapCore.Map.TurnNumber);

        foreach (Quest quest in ActiveQuests)
        {
            // Each trigger works on its own quest's context, not the global one.
            quest.Triggers.ForEach(x => x.HandleTurn(quest.DataContext));
        }

        CheckQuests();
        FireActiveQuestsChanged();
    }

    public void HandleUnitDeath(UnitData unit, Faction faction)
    {
        foreach (Quest quest in ActiveQuests)
        {
            quest.Triggers.ForEach(x => x.HandleUnitDeath(quest.DataContext, unit, faction));
        }

        CheckQuests();
        FireActiveQuestsChanged();
    }

    public void HandleStationCapture(Faction oldOwner, Faction newOwner)
    {
        foreach (Quest quest in ActiveQuests)
        {
            quest.Triggers.ForEach(x => x.HandleStationCapture(quest.DataContext, oldOwner, newOwner));
        }

        CheckQuests();
        FireActiveQuestsChanged();
    }

    public bool CheckQuestState(string systemName, QuestState state)
    {
        Quest quest = GetQuest(systemName);
        return (quest == null ? QuestState.None : quest.State) == state;
    }

    public string ExtractActiveQuestName()
    {
        // An active story quest wins; otherwise the first active quest, and with none an empty
        // string.
        Quest quest = ActiveQuests.FirstOrDefault(x => x.PlaceType == ActivityPlaceType.StoryQuest) ?? ActiveQuests.FirstOrDefault();
        return quest == null ? Constants.EmptyString : quest.SystemName;
    }

    public void FireActiveQuestsChanged()
    {
        if (_changes.Count == 0 || _checking)
        {
            return;
        }

        QuestOverviewWindowNGUI window = MapCore.InterfaceManager.GetInterface<QuestOverviewWindowNGUI>();

        // If an overview window is already open, nothing is taken from the queue; the handler
        // below shows the next change after that window closes.
        if (window == null)
        {
            KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType> change = _changes[0];
            _changes.RemoveAt(0);

            window = MapCore.InterfaceManager.ShowInterface<QuestOverviewWindowNGUI>();
            window.Initialize(change.Key, change.Value);
        }

        // Removing before adding keeps a single subscription however often this runs for the same
        // window.
        window.WindowClosed -= OnOverviewClosed;
        window.WindowClosed += OnOverviewClosed;
    }

    private void OnOverviewClosed()
    {
        // The next queued change is shown one frame after the close, through a coroutine run on
        // the interface manager.
        MapCore.InterfaceManager.StartCoroutine(FireNextFrame());
    }

    private IEnumerator FireNextFrame()
    {
        yield return null;
        FireActiveQuestsChanged();
    }

    public void StartSideQuest(string systemName)
    {
        Quest quest = GetQuest(systemName);

        // Only a quest that has not begun can be offered; unknown names and other states are
        // ignored.
        if (quest != null && quest.State == QuestState.None)
        {
            quest.State = QuestState.Offered;
        }
    }

    public void DecideSideQuest(bool accepted, Quest quest)
    {
        // Decisions on quests not currently offered are ignored; declining marks the quest Failed.
        if (quest.State != QuestState.Offered)
        {
            return;
        }

        if (accepted)
        {
            Start(quest);
        }
        else
        {
            quest.State = QuestState.Failed;
        }

        CheckQuests();
        FireActiveQuestsChanged();
    }

    public void AddSign(string station, string sign)
    {
        // A station and sign pair already present is not added again.
        if (!Signs.Any(x => x.Station == station && x.Sign == sign))
        {
            Signs.Add(new QuestSign { Station = station, Sign = sign });
        }
    }

    public void CloseSign(string station, string sign)
    {
        Signs.RemoveAll(x => x.Station == station && x.Sign == sign);
    }

    public void FinishGame(bool win, string localKey)
    {
        Debug.Log(win ? "Player won: " + localKey : "Player lost: " + localKey);

        DialogWindowNGUI dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>();
        dialog.Initialize(GlobalSettings.Localization.LocalizeString(win ? "ui-victory" : "ui-defeat"),
            GlobalSettings.Localization.LocalizeString(localKey), new[] { GlobalSettings.Localization.LocalizeString("ui-ok") });
        // Any button reloads level 1.
        dialog.OnButtonClick += x => Persistant.LoadLevel(1);
    }

    private Quest GetQuest(string systemName)
    {
        // Lookup ignores case and returns null when no quest matches.
        return _quests.FirstOrDefault(x => string.Equals(x.SystemName, systemName, System.StringComparison.OrdinalIgnoreCase));
    }

    private void CheckQuests()
    {
        if (_checking)
        {
            return;
        }

        _checking = true;
        bool changed = true;

        // A quest started in one pass is only checked for success or failure in the next, so
        // passes repeat while any state changed, up to the quest count plus one passes.
        for (int pass = 0; changed && pass <= _quests.Count; pass++)
        {
            changed = UpdateStates();
        }

        _checking = false;
    }

    private bool UpdateStates()
    {
        bool changed = false;

        foreach (Quest quest in _quests)
        {
            // With no start condition a story quest starts at once and a side quest is never
            // offered here; with a condition, its result decides. Story quests become Active, side
            // quests Offered.
            if (quest.State == QuestState.None && (quest.StartCondition == null
                ? quest.PlaceType == ActivityPlaceType.StoryQuest
                : quest.StartCondition.Check(quest.DataContext)))
            {
                if (quest.PlaceType == ActivityPlaceType.StoryQuest)
                {
                    Start(quest);
                }
                else
                {
                    quest.State = QuestState.Offered;
                }

                changed = true;
            }
            else if (quest.State == QuestState.Active && (quest.CheckFail() || quest.CheckSuccess()))
            {
                Finish(quest, quest.CheckFail() ? QuestState.Failed : QuestState.Succeeded);
                changed = true;
            }
        }

        return changed;
    }

    private void Start(Quest quest)
    {
        // The state is set and the change queued before the start actions run.
        quest.State = QuestState.Active;
        _changes.Add(new KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>(quest, QuestInfoPanelNGUI.ViewType.Start));
        quest.Execute(quest.StartActions);

        TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();

        if (tutorial != null)
        {
            tutorial.OnQuestStart(quest);
        }
    }

    private void Finish(Quest quest, QuestState state)
    {
        quest.State = state;
        _changes.Add(new KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>(quest, state == QuestState.Succeeded ? QuestInfoPanelNGUI.ViewType.Comlete : QuestInfoPanelNGUI.ViewType.Failed));

        if (state == QuestState.Succeeded)
        {
            quest.Execute(quest.SuccessActions);
            GiveRewards(quest);
        }
        else
        {
            quest.Execute(quest.FailActions);
        }

        TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();

        if (tutorial != null)
        {
            tutorial.OnQuestEnd(quest);
        }
    }

    private void GiveRewards(Quest quest)
    {
        Player player = MapCore.Map.HumanPlayer;

        // Money and food rewards are summed and added once: two Money rewards of 50 and 100 add
        // 150.
        player.AddResourses(new ResourcesContainer
        {
            Money = quest.QuestRewards.Where(x => x.Reward == QuestReward.RewardType.Money).Sum(x => x.Value),
            Food = quest.QuestRewards.Where(x => x.Reward == QuestReward.RewardType.Food).Sum(x => x.Value)
        });

        foreach (QuestReward reward in quest.QuestRewards.Where(x => x.Reward == QuestReward.RewardType.Unit))
        {
            // Each unit reward goes to the first squad that is not full at that moment; when every
            // squad is full, that unit is not given.
            Squad squad = player.Squads.FirstOrDefault(x => !x.IsFull);

            if (squad != null)
            {
                squad.AddNewUnit(new UnitData(GameCore.DataBase.Units[reward.Unit]));
            }
        }
    }
}

public class QuestSaveData
{
    public LocalDataContext GlobalContext { get; set; }

    public List<QuestSign> Signs { get; set; }

    public List<QuestProgress> ActiveQuests { get; set; }

    public List<QuestProgress> PassedQuests { get; set; }

    public List<QuestProgress> SideQuests { get; set; }
}

public class QuestProgress
{
    public QuestProgress()
    {
    }

    public QuestProgress(Quest quest)
    {
        SystemName = quest.SystemName;
        State = quest.State;
        DataContext = quest.DataContext;
    }

    public string SystemName { get; set; }

    public QuestState State { get; set; }

    public LocalDataContext DataContext { get; set; }
}

public class QuestSign
{
    public string Station { get; set; }

    public string Sign { get; set; }
}

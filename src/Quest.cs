/*
 * Builds quests from one delimited text row each, parsing conditions, triggers and actions with
 * GlobalParser. Each Quest holds its state and its own LocalDataContext. Its success and fail
 * conditions are checked against that context, and its action lists run against it. QuestReward
 * and QuestTarget each parse one list item taken from the row's columns. QuestTarget splits its
 * argument list only at top-level separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;

public enum QuestState
{
    None,
    Offered,
    Active,
    Succeeded,
    Failed
}

public enum ActivityPlaceType
{
    StoryQuest,
    SideQuest
}

public class Quest
{
    private const int ColumnCount = 12;

    public Quest(string source)
    {
        string[] columns = source.Split(GlobalParser.SeparatorColumns, StringSplitOptions.None).Select(x => x.Trim()).ToArray();
        // Short rows are padded with nulls up to the column count so every column can be read by
        // index; ParseCondition, the trigger check and Split treat a null as empty.
        Array.Resize(ref columns, Math.Max(columns.Length, ColumnCount));

        SystemName = columns[0];
        // Parsing ignores case and throws on a name that is not an ActivityPlaceType.
        PlaceType = (ActivityPlaceType)Enum.Parse(typeof(ActivityPlaceType), columns[1], true);
        StartCondition = ParseCondition(columns[2]);
        SuccessCondition = ParseCondition(columns[3]);
        FailCondition = ParseCondition(columns[4]);
        // An empty column or the None marker gives an empty trigger list instead of a parse.
        Triggers = string.IsNullOrEmpty(columns[5]) || columns[5] == GlobalParser.None ? new List<GlobalTrigger>() : GlobalParser.ParseTriggers(columns[5]);
        StartActions = GlobalParser.ParseGlobalActions(columns[6]);
        SuccessActions = GlobalParser.ParseGlobalActions(columns[7]);
        FailActions = GlobalParser.ParseGlobalActions(columns[8]);
        // Split drops empty pieces and None markers, so a column holding only None gives an empty
        // list.
        QuestRewards = Split(columns[9], GlobalParser.SeparatorList).Select(x => new QuestReward(x)).ToList();
        QuestTargets = Split(columns[10], GlobalParser.SeparatorManyTriggers).Select(x => new QuestTarget(x)).ToList();
        QuestDialogDatas = Split(columns[11], GlobalParser.SeparatorList).Select(x => new QuestDialogData { LocalKey = x }).ToList();

        State = QuestState.None;
        DataContext = new LocalDataContext();
    }

    public string SystemName { get; private set; }

    public ActivityPlaceType PlaceType { get; private set; }

    public QuestState State { get; set; }

    public LocalDataContext DataContext { get; set; }

    public GlobalCondition StartCondition { get; private set; }

    public GlobalCondition SuccessCondition { get; private set; }

    public GlobalCondition FailCondition { get; private set; }

    public List<GlobalTrigger> Triggers { get; private set; }

    public List<GlobalAction> StartActions { get; private set; }

    public List<GlobalAction> SuccessActions { get; private set; }

    public List<GlobalAction> FailActions { get; private set; }

    public List<QuestReward> QuestRewards { get; private set; }

    public List<QuestTarget> QuestTargets { get; private set; }

    public List<QuestDialogData> QuestDialogDatas { get; private set; }

    public string LocaleKeyStart => "quest-start-" + SystemName.ToLower();

    public string LocaleKeySucceeded => "quest-succeeded-" + SystemName.ToLower();

    public string LocaleKeyFailed => "quest-failed-" + SystemName.ToLower();

    public bool CheckSuccess()
    {
        // With no success condition the quest counts as succeeded at the first check, while with
        // no fail condition it never fails.
        return SuccessCondition == null || SuccessCondition.Check(DataContext);
    }

    public bool CheckFail()
    {
        return FailCondition != null && FailCondition.Check(DataContext);
    }

    public void Execute(List<GlobalAction> actions)
    {
        // Null entries in the action list are skipped.
        foreach (GlobalAction action in actions.Where(x => x != null))
        {
            action.Execute(DataContext);
        }
    }

    private static GlobalCondition ParseCondition(string source)
    {
        return string.IsNullOrEmpty(source) ? null : GlobalParser.ParseCondition(source);
    }

    private static IEnumerable<string> Split(string source, char[] separator)
    {
        return (source ?? string.Empty).Split(separator, StringSplitOptions.RemoveEmptyEntries).Where(x => x != GlobalParser.None);
    }
}

public class QuestReward
{
    public enum RewardType
    {
        Money,
        Food,
        Unit
    }

    public QuestReward(string source)
    {
        string[] values = source.Split(GlobalParser.SeparatorConcrete);

        Reward = (RewardType)Enum.Parse(typeof(RewardType), values[0], true);

        // A Unit reward takes the unit name from the second field and always counts as one; Money
        // and Food parse that field as an integer amount.
        if (Reward == RewardType.Unit)
        {
            Unit = values[1];
            Value = 1;
        }
        else
        {
            Value = Convert.ToInt32(values[1]);
        }
    }

    public RewardType Reward { get; private set; }

    public int Value { get; private set; }

    public string Unit { get; private set; }
}

public class QuestTarget
{
    public QuestTarget(string source)
    {
        // Format is key, an optional argument list in parentheses, '=', then the success
        // condition; without '=' the index is -1 and Substring throws.
        int index = source.IndexOf('=');
        string key = source.Substring(0, index);
        int argsIndex = key.IndexOf('(');

        Args = new List<GlobalValue>();

        if (argsIndex != -1)
        {
            // The last character of the key is taken as the closing parenthesis: for "name(x)"
            // argsIndex is 4, so Substring(5, 7 - 4 - 2) gives "x".
            Args = SplitOuter(key.Substring(argsIndex + 1, key.Length - argsIndex - 2)).Select(x => GlobalParser.ParseValue(x)).ToList();
            key = key.Substring(0, argsIndex);
        }

        LocalKey = key;
        SuccessCondition = GlobalParser.ParseCondition(source.Substring(index + 1));
    }

    public string LocalKey { get; private set; }

    public List<GlobalValue> Args { get; private set; }

    public GlobalCondition SuccessCondition { get; private set; }

    private static IEnumerable<string> SplitOuter(string source)
    {
        int depth = 0;
        int start = 0;

        // Running to i == Length yields the last piece; an empty source yields one empty string.
        for (int i = 0; i <= source.Length; i++)
        {
            if (i == source.Length || (source[i] == GlobalParser.SeparatorArguments[0] && depth == 0))
            {
                yield return source.Substring(start, i - start);
                start = i + 1;
            }
            else
            {
                // Parentheses raise and lower depth, so separators inside nested calls do not
                // split the argument.
                depth += source[i] == '(' ? 1 : source[i] == ')' ? -1 : 0;
            }
        }
    }
}

public class QuestDialogData
{
    public string LocalKey { get; set; }
}

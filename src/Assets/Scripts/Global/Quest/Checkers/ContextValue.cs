/*
 * Reads an integer stored under Key, either from the quest manager's shared data context or from
 * the caller's context.
 */
using Assets.Scripts.Core.Maps;

namespace Assets.Scripts.Global.Quest.Checkers
{
    public class ContextValue : GlobalValue
    {
        public ContextValue()
        {
        }

        public bool Global { get; set; }
        public string Key { get; set; }

        protected override void Init(string source)
        {
            // nothing
        }

        protected override int InternalValue(LocalDataContext context)
        {
            // When Global is true, the shared context is used instead of the one passed in.
            return Global ? MapCore.QuestManager.DataContext.GetValue(Key) : context.GetValue(Key);
        }
    }
}

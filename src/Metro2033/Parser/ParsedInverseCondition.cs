/*
 * Negates one wrapped condition, as the NOT node of a parsed condition; Init ignores its source,
 * so Condition must be set through the property.
 */
using Assets.Scripts.Global.Quest.Checkers;

namespace Metro2033.Parser
{
    public class ParsedInverseCondition : GlobalCondition
    {
        public ParsedInverseCondition()
        {
        }

        public GlobalCondition Condition { get; set; }

        protected override void Init(string source)
        {
            // nothing
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            return !Condition.Check(context);
        }
    }
}

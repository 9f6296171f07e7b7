/*
 * Combines two sub-conditions with AND or OR, so parsed conditions can nest into a tree that is
 * checked against one context.
 */
using Assets.Scripts.Global.Quest.Checkers;
using System;

namespace Metro2033.Parser
{
    public class ParsedBinaryCondition : GlobalCondition
    {
        public ParsedBinaryCondition() { }

        public string Operator { get; set; }
        public GlobalCondition Left { get; set; }
        public GlobalCondition Right { get; set; }

        protected override void Init(string source)
        {
            // nothing
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            switch (Operator)
            {
                case "&":
                    // This short-circuits, so Right is not checked when Left is false.
                    return Left.Check(context) && Right.Check(context);
                case "|":
                    // Right is checked only when Left is false.
                    return Left.Check(context) || Right.Check(context);
                default:
                    // Any other sign, including a null Operator, throws.
                    throw new Exception("Entity: " + context + "Unknown condition sign: " + Operator);
            }
        }
    }
}

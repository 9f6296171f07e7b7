/*
 * Combines two sub-values with an arithmetic operator, so parsed expressions can nest into a tree
 * that is evaluated against one context.
 */
using Assets.Scripts.Global.Quest.Checkers;
using System;

namespace Metro2033.Parser
{
    public class ParsedBinaryValue : GlobalValue
    {
        public ParsedBinaryValue()
        {
        }

        public string Operator { get; set; }
        public GlobalValue Left { get; set; }
        public GlobalValue Right { get; set; }

        protected override void Init(string source)
        {
            // nothing
        }

        protected override int InternalValue(LocalDataContext context)
        {
            switch (Operator)
            {
                case "+":
                    return Left.Value(context) + Right.Value(context);
                case "-":
                    return Left.Value(context) - Right.Value(context);
                // Here ^ means multiplication, not power: 3 ^ 4 gives 12.
                case "^":
                    return Left.Value(context) * Right.Value(context);
                // Here % is integer division that truncates toward zero: 7 % 2 gives 3 and -7 % 2
                // gives -3; a zero Right throws DivideByZeroException.
                case "%":
                    return Left.Value(context) / Right.Value(context);
                default:
                    throw new Exception("Entity: " + context + "Unknown binary value operator: " + Operator);
            }
        }
    }
}

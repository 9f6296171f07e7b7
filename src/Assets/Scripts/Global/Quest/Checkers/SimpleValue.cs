/*
 * Always returns ConcreteValue, whatever context is given; Init ignores its source, so the number
 * must be set through the property.
 */
namespace Assets.Scripts.Global.Quest.Checkers
{
    public class SimpleValue : GlobalValue
    {
        public SimpleValue()
        {
        }

        public int ConcreteValue { get; set; }

        protected override void Init(string source)
        {
            // nothing
        }

        protected override int InternalValue(LocalDataContext context)
        {
            return this.ConcreteValue;
        }
    }
}

/*
 * Turns whether a product was bought into 1 or 0, so purchases can feed numeric checks.
 */
using System;

namespace Assets.Scripts.Global.Quest.Checkers
{
    public class PurchaseCheckerValue : GlobalValue
    {
        private Metro2033Product _product = Metro2033Product.Book1_Full;

        public PurchaseCheckerValue()
        {
        }

        protected override void Init(string source)
        {
            // Matches the product name ignoring case; a name that is not in the enum makes
            // Enum.Parse throw.
            _product = (Metro2033Product)Enum.Parse(typeof(Metro2033Product), source, true);
        }

        protected override int InternalValue(LocalDataContext context)
        {
            return PurchaseManager.Instance.CheckNonConsumableProductPurchased(_product) ? 1 : 0;
        }
    }
}

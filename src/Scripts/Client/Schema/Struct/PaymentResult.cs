/*
 * Carries three integer currency figures from a payment: currency, freeCurrency and paidCurrency.
 * The property names are lowercase.
 */
namespace Melvator.Struct
{
    public class PaymentResult
    {
        public PaymentResult()
        {
        }

        public int currency
        {
            get;
            set;
        }

        public int freeCurrency
        {
            get;
            set;
        }

        public int paidCurrency
        {
            get;
            set;
        }
    }
}

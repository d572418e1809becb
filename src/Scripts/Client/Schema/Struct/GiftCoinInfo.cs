/*
 * Records a coin gift: a user id, the coin amount, a long ReceivedAt value and a letter index. All
 * are plain settable properties left at their defaults by the empty constructor.
 */
namespace Melvator.Struct
{
    public class GiftCoinInfo
    {
        public GiftCoinInfo()
        {
        }

        public string UserId
        {
            get;
            set;
        }

        public int CoinAmount
        {
            get;
            set;
        }

        public long ReceivedAt
        {
            get;
            set;
        }

        public int LetterIdx
        {
            get;
            set;
        }
    }
}

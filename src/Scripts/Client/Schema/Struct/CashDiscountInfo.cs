using Melvator.Util;

namespace Melvator.Struct
{
    public class CashDiscountInfo
    {
        // CashDiscount.json 정보
        public CashDiscountInfo()
        {
        }

        public int Id { get; set; }                   // Id
        public string ProductId { get; set; }         // 리뉴얼 전 상품의 ProductId
        public string TitleKey { get; set; }          // 할인 상품 명 Loca 키
        public int Count { get; set; }                // 아이템 개수
        public int Discount { get; set; }             // 할인율
        public int Duration { get; set; }             // 유지시간
        public long StartedAt { get; set; }           // 시작시간
        public bool Popup { get; set; }               // 팝업 유무
        public int Remaining
        {
            get
            {
                long nowTime = Timer.GetTimestamp();
                // Start plus Duration minus now, so it turns negative once the discount is over;
                // e.g. start 1000, duration 600, now 1500 gives 100.
                return (int)(StartedAt + Duration - nowTime);
            }
        }
    }
}

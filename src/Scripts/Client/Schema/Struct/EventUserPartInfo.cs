/*
 * A user's event ranking entry: user info, total submitted EP, submitted item count and rank. The
 * constructor fills userInfo with empty strings and level 0. InitName replaces only the name with
 * the result of L.Get for a key built from the locale, and SetUserPartInfo swaps the whole info
 * object.
 */
namespace Melvator.Struct
{
    public class EventUserPartInfo
    {
        public EventUserPartInfo()
        {
            // 랭킹 UserInfo정보 
            userInfo = new UserPartInfo();
            userInfo.UserId = string.Empty;
            userInfo.Level = 0;
            userInfo.Name = string.Empty;
            userInfo.Comment = string.Empty;
            userInfo.ProfileUrl = string.Empty;
            // 총 제출EP
            EPTotal = 0;
            // 아이템 제출 개수
            SubmitItemCount = 0;
            // 개인 랭킹
            Rank = 0;
        }
        
        public Melvator.Struct.UserPartInfo userInfo { get; set; }
        
        // 참여 제출량
        public int EPTotal { get; set; }
        // 아이템 제출 개수
        public int SubmitItemCount { get; set; }
        // 개인 랭킹
        public int Rank { get; set; }

        public void InitName(string locale)
        {
            // The key joins the locale and "Name.Unknown" with a bar. Example: "en" gives
            // "en|Name.Unknown".
            userInfo.Name = L.Get(string.Format("{0}|{1}", locale, "Name.Unknown"), true);
        }

        public void SetUserPartInfo(Melvator.Struct.UserPartInfo info)
        {
            // Stores the given reference as is; passing null replaces the prefilled default info.
            userInfo = info;
        }
    }
}

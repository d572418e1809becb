/*
 * Pairs an SNS type with a user id and gives the pair value equality and a combined hash, so it
 * can be used as a dictionary or set key. ToString joins the two parts with a dot.
 */
using System.Text;

namespace Melvator
{
    public class SocialInfo
    {
        public SocialInfo()
        {
        }

        /**
         * @brief 타입과 아이디를 전달하여 SocialInfo를 생산합니다.
         * @param socialType SNS의 타입
         * @param uid 유저 고유의 아이디
         */
        public static SocialInfo Create(Types.SocialType socialType, string uid)
        {
            return new SocialInfo { SocialType = socialType, Uid = uid } ;
        }

        public Types.SocialType SocialType { get; set; }
        public string Uid { get; set; }

        /**
         * @brief 비교 및 hashable 멤버에 대한 재정의 입니다.
         */
        public override bool Equals(object obj)
        {
            SocialInfo info = obj as SocialInfo;
            if (info == null)
            {
                return false;
            }

            // When both Uids are null the result is false, so an info without a Uid never equals
            // another one, not even itself.
            if (Uid == null && info.Uid == null)
                return false;

            if (SocialType.Equals(info.SocialType) && string.Equals(Uid, info.Uid))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Uid must be non-null here, because its hash is taken directly.
            return GetHashCodeInternal(SocialType.GetHashCode(), Uid.GetHashCode());
        }

        /// <summary>
        /// Folds the two hashes in a fixed order: the running value is multiplied before each key
        /// is added, then shifted and xored. Swapping key1 and key2 therefore gives a different
        /// hash. unchecked lets the arithmetic wrap instead of throwing.
        /// </summary>
        private static int GetHashCodeInternal(int key1, int key2)
        {
            unchecked
            {
                int hash = 2119410281;
                hash = -1521134295 * hash + key1;
                hash += hash << 10;
                hash ^= hash >> 6;
                hash = -1521134295 * hash + key2;
                hash += hash << 10;
                hash ^= hash >> 6;
                return hash;
            }
        }

        /**
         * @brief 문자열 입니다.
         */
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.Append(SocialType.ToString());
            str.Append(".");
            // Example output: the enum name, a dot, then the uid, or just the enum name and a dot
            // when Uid is null.
            str.Append(Uid);

            return str.ToString();
        }
    }
}

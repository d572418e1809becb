/*
 * Builds a compact, serializable summary of a user from a UserSchema, with the detail counts
 * included only on request. The count properties use IgnoreAndPopulate with a default of 0, so a
 * count left at 0 is omitted from JSON and a missing count reads back as 0. Strip zeroes five of
 * those counts to trim the output, and Copy builds a new instance from this one's values.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Schema;

namespace Melvator.Struct
{
    public class UserPartInfo
    {
        public UserPartInfo()
        {
        }

        /// <summary>
        /// The basic fields are always filled, and IsProvideUserInfo is set to true. The name
        /// passes through StringHelper.RemoveEmoji first, and Level comes from an explicit int cast
        /// of user.Info.Level.
        /// </summary>
        public UserPartInfo(UserSchema user, bool getDetail)
        {
            SocialInfo = user.SocialInfo;
            UserId = user.UserId;
            Level = (int) user.Info.Level;
            Name = StringHelper.RemoveEmoji(user.Info.Name);
            Comment = user.Info.Comment;
            ProfileUrl = user.Info.ProfileUrl;
            IsProvideUserInfo = true;
            LastLoginTime = user.LastLoginTime;
            StickerCount = user.Info.StickerCount;

            // Without getDetail, the follow, follower, Melvator, deco and achievement counts stay
            // at 0, so they are omitted when serialized.
            if (!getDetail)
                return;

            FollowCount = user.FollowCount;
            FollowerCount = user.FollowerCount;
            // These three counts come from method calls on UserSchema rather than from its
            // properties.
            MelvatorCount = user.GetMelvatorCount();
            DecoCount = user.GetDecoCount();
            AchievementCount = user.GetCompleteAchievementsCount();
        }

        public SocialInfo SocialInfo { get; set; }
        public string UserId { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// An empty ProfileUrl is left out of the JSON, and a missing one reads back as an empty
        /// string.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue("")]
        public string ProfileUrl { get; set; }

        public bool IsProvideUserInfo { get; set; }
        public long LastLoginTime { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int FollowCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int FollowerCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int MelvatorCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int DecoCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int AchievementCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int TrophyCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int StickerCount { get; set; }

        /// <summary>
        /// Builds a new instance through an object initializer, taking each property listed there
        /// from this one.
        /// </summary>
        public UserPartInfo Copy()
        {
            return new UserPartInfo
                {
                    SocialInfo = SocialInfo,
                    UserId = UserId,
                    Level = Level,
                    Name = Name,
                    Comment = Comment,
                    ProfileUrl = ProfileUrl,
                    IsProvideUserInfo = IsProvideUserInfo,
                    LastLoginTime = LastLoginTime,
                    StickerCount = StickerCount,
                    FollowCount = FollowCount,
                    FollowerCount = FollowerCount,
                    MelvatorCount = MelvatorCount,
                    DecoCount = DecoCount,
                    AchievementCount = AchievementCount
                };
        }

        /// <summary>
        /// Zeroes the follow, follower, Melvator, deco and achievement counts so that they drop out
        /// of the serialized output. The identity fields, StickerCount and TrophyCount are kept as
        /// they are.
        /// </summary>
        public void Strip()
        {
            FollowCount = 0;
            FollowerCount = 0;
            MelvatorCount = 0;
            DecoCount = 0;
            AchievementCount = 0;
        }
    }
}

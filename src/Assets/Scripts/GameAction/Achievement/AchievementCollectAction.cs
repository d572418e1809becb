using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Achievement
{
    /// <summary>
    /// Collects the reward of the first reached and not yet collected level of an achievement (the Main tab) or of a
    /// daily achievement (the other tab): its game money, exp, cash and decoration. Collecting a daily reward counts for
    /// the daily achievement that asks for all the others.
    /// </summary>
    [ActionInfo(RequestType.Achievement_Collect, typeof(ResponseBase))]
    public class AchievementCollectAction : ActionBase
    {
        public AchievementCollectAction(BaseSessionContext context, AchievementType type, string achievementId)
            : base(context)
        {
            this.Type = type;
            this.AchievementId = achievementId;
        }

        /// <summary>
        /// Main for the achievements, DailyAchievement for the daily ones.
        /// </summary>
        public AchievementType Type { get; set; }

        public string AchievementId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = this.Context.User;

            bool isMain = this.Type == AchievementType.Main;
            AchievementData data;
            if (isMain)
            {
                data = ConstData.Instance.Achievement.Find(x => x.Id == this.AchievementId);
            }
            else
            {
                data = ConstData.Instance.AchievementDaily.Find(x => x.Id == this.AchievementId);
            }
            if (data == null || data.Levels == null)
            {
                return ResultType.NotExistsData;
            }

            AchievementModel model = isMain ? user.GetAchievement(this.AchievementId) : user.GetAchievementDaily(this.AchievementId);
            int index = model.Collected.IndexOf(false);
            if (index < 0)
            {
                return ResultType.AlreadyCompleted;
            }
            if (index >= data.Levels.Count)
            {
                return ResultType.Invalid;
            }
            AchievementLevelData levelData = data.Levels[index];

            model.Collect();

            string log = string.Format("achievement_reward {0} {1}", this.AchievementId, index);
            if (levelData.GameMoney > 0)
            {
                user.EarnCurrency("10100000", levelData.GameMoney, log);
                user.EventEarnCurrency(this.GameObject, "10100000", levelData.GameMoney, true);
                response.EarnedGameMoney = levelData.GameMoney;
            }
            if (levelData.Cash > 0)
            {
                CashHelper.GetHelper().EarnCash(this.Context, levelData.Cash, CashHelper.FreeCashEarnType.ACHIEVEMENT_REWARD, log);
                user.EventEarnCurrency(this.GameObject, "10200000", levelData.Cash, true);
                response.EarnedCash = levelData.Cash;
            }
            if (!string.IsNullOrEmpty(levelData.Deco))
            {
                user.EarnDeco(levelData.Deco, 1);
            }
            if (levelData.Exp > 0)
            {
                response.EarnedLevel = user.EarnExp(levelData.Exp, this.Context, response, false);
                user.EventEarnExp(this.GameObject, levelData.Exp, response.EarnedLevel);
                response.EarnedExp = levelData.Exp;
            }

            if (!isMain && data.Type != MissionType.DailyAchievement)
            {
                user.CheckAchievementDaily(MissionType.DailyAchievement, null, 1);
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}

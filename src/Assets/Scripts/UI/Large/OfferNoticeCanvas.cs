using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    /// <summary>
    /// The notice of the adventure's open offers: how many orders of the adventure of the farm on show are still
    /// neither delivered nor helped with.
    /// </summary>
    public class OfferNoticeCanvas : UIBase
    {
        public UILabel LabelOfferCount;

        public void SetOfferCount()
        {
            int count = 0;
            AdvInfo quest = User.Instance.CurrentFarmUser.AdvQuest;
            if (quest != null && quest.Orders != null)
            {
                for (int i = 0; i < quest.Orders.Count; i++)
                {
                    if (!quest.Orders[i].IsCompleted && !quest.IsHelpedSlot(i))
                    {
                        count++;
                    }
                }
            }

            if (this.LabelOfferCount != null)
            {
                this.LabelOfferCount.text = count.ToString();
            }
        }
    }
}

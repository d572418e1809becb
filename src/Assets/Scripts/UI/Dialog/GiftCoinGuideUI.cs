/*
 * Dialog with no behaviour beyond closing itself through UIManager; its content comes entirely
 * from the scene setup.
 */
using Melvator.Data;
using Melvator.UI.Slot;
using Melvator.UI.MessageBox;
using Melvator.GameAction;
using Melvator.Action;
using Melvator.Action.User;
using Melvator.Action.Sky;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Local;
using Melvator.AnimationEvent;
using Melvator.Farm.Expedition;
using Melvator.UI.small;
using Melvator.Types;

using Melvator.UI.Medium;
using Melvator.UI.General;
using Melvator.GameAction.PostBox;

using Melvator.AnimationEvent.Explore;
using Melvator.UI;
using LanneRo.Convert;
using Melvator.Farm;
using Melvator.Action.Facility;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Plant;
using UnityEngine;
using Melvator.Action.Quest;
using Melvator.GameAction.Quest;
using Melvator.GameAction.Diary;
using Melvator.GameAction.LevelStore;
using Melvator.GameAction.RandomBox;
using Melvator.GameAction.Sky;

namespace Melvator.UI.Large
{
    public class GiftCoinGuideUI : UIBase {

        /// <summary>
        /// Hands this dialog back to UIManager.Instance to close; called from the dialog's close
        /// control.
        /// </summary>
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}

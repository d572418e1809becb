/*
 * Guide window for NPC quests; calling OnClose closes it through UIManager.
 */
using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Util;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    public class NpcQuestGuideUI : UIBase {
        /// <summary>
        /// on close
        /// </summary>
        public void OnClose() {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}

/*
 * Carries a quest type from QuestUI.Show, through the UI's reuse data, to its Open coroutine.
 */
using System;
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Model;
using Melvator.Response;
using Melvator.Action;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using NetworkLoadingIndicator = Melvator.Action.NetworkLoadingIndicator;
using ActionHelper = Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>;

namespace Melvator.UI.Large
{
    public class QuestUIReuseData : ReuseData
    {
        public string QuestType { get; set; }
    }
}

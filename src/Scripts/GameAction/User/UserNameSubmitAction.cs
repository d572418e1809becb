/*
 * Carries a chosen user name for server handling, optionally with a snapshot of tutorial
 * placements. Execute changes nothing locally and returns RunOnServer.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.UserNameSubmit, typeof(ResponseBase), ActionInfoOption.Default)]
    public class UserNameSubmitAction : ActionBase
    {
        public string Text { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays false unless assigned afterwards.
        /// </summary>
        public bool DoingTutorial { get; set; }        
        public TutorialSyncInfo TutorialInfo { get; set; }       

        public UserNameSubmitAction(BaseSessionContext context, string text, TutorialSyncInfo tutorialInfo = null) : base(context)
        {
            this.Text = text;
            this.TutorialInfo = tutorialInfo;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }

        /// <summary>
        /// Snapshot of tutorial objects: object ids with grid row and column for a feed mill and an
        /// oven, and object ids for chickens and fields with field rows and columns. It also holds
        /// a producing-at value for chicken feed, corn and bread. The lists stay null until filled.
        /// </summary>
        public  class TutorialSyncInfo
        {
            public string feedMillObjectId;            
            public int feedMillRow,feedMillCol;
            public long chickenFeedProducingAt;
            public List<string> chickenObjectIds = null;
            public List<string> fieldsObjectId = null;
            public List<int> fieldsRow = null;
            public List<int> fieldsCol = null;
            public long cornProducingAt;
            public string ovenObjectId;            
            public int ovenRow, ovenCol;
            public long breadProducingAt;
        }
    }
}

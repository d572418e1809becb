/*
 * Event payload holding a session context and a response, together with the number of levels
 * gained and the level held before them.
 */
using System;
using Schema = Melvator.Schema;
using Context = Melvator.Context;
using Response = Melvator.Response;
using Types = Melvator.Types;
using Struct = Melvator.Struct;
using Data = Melvator.Data;

namespace Melvator
{
    namespace GameEvent
    {
        public class AddBoardQuestEventArgs : EventArgs
        {
            public AddBoardQuestEventArgs(Context.BaseSessionContext context, Response.ResponseBase response, int levelUpCount, int prevLevel)
            {
                this.Context = context;
                this.Response = response;
                LevelUpCount = levelUpCount;
                PrevLevel = prevLevel;
            }
            public Context.BaseSessionContext Context { get; set; }
            public Response.ResponseBase Response { get; set; }
            public int LevelUpCount { get; set; }
            public int PrevLevel { get; set; }
        }
    }
}

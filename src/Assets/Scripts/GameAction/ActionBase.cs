using Newtonsoft.Json;
using Melvator.Context;
using Melvator.Response;

namespace Melvator.GameAction
{
    /// <summary>
    /// A game action: its public properties are the request sent to the server, Execute is the game rule.
    /// </summary>
    public abstract class ActionBase
    {
        protected ActionBase(BaseSessionContext context)
        {
            this.Context = context;
        }

        /// <summary>
        /// The session whose user the rule reads and changes.
        /// </summary>
        [JsonIgnore]
        public BaseSessionContext Context { get; set; }

        /// <summary>
        /// The sender handed to the client events that the rule raises.
        /// </summary>
        [JsonIgnore]
        public object GameObject { get; set; }

        public abstract ResponseBase Execute();

        /// <summary>
        /// The rule as the client applies it before the server answers.
        /// </summary>
        public virtual ResponseBase ExecuteLocal()
        {
            return this.Execute();
        }
    }
}

/*
 * Declares a model whose three properties are write-only and excluded from JSON; each setter drops
 * the value assigned to it.
 */
using System.Collections.Generic;
using Melvator.Types;
using Melvator.Helper;
using Newtonsoft.Json;

namespace Melvator.Model {
    public class HelpNeedUserListModel {

		[JsonIgnore]
		public List<string> UidList { set {} }
        [JsonIgnore]
		public long LastRefreshAt { set {} }
        [JsonIgnore]
        public int LevelUpCount { set {} }

        public HelpNeedUserListModel() {
			
		}
    }
}

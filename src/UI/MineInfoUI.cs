using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Screen whose only behaviour here is closing through UIManager.
    /// </summary>
    public class MineInfoUI : UIBase {
        /// <summary>
        /// close function ( bind all sprite )
        /// </summary>
        public void Close() {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}

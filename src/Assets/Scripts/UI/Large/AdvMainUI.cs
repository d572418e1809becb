/*
 * Declares an abstract base for helpers driven by an AdvMainUI. Subclasses implement the start,
 * selection, help, completion and partial-completion callbacks, and each helper receives the
 * owning UI and an AdvInfo when it is constructed.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Scene;
using Melvator.Sound;
using Melvator.Social;
using Melvator.Server;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Popup;
using Melvator.UI.Slot;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Analytics;

namespace Melvator.UI.Large
{
    public abstract class AdvMainUIHelper
    {
        public abstract void onStart();
        public abstract void onSelect( int index, bool isHelpCompleted );
        public abstract void onHelp( int selectedIndex );
        public abstract void onComplete();
        public abstract void onPartlyCompleteCallback( Dictionary<string, int> material );

        protected AdvMainUI MainUI;
        protected AdvInfo   info;

        /// <summary>
        /// Only stores the references; subclasses reach them through the protected MainUI and info
        /// fields.
        /// </summary>
        public AdvMainUIHelper( AdvMainUI ui, AdvInfo _info)
        {
            MainUI = ui;
            info = _info; 
        }
    }
}

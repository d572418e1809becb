/*
 * Forwards a color change to an optional ColorObject reference; ChangeColor does nothing when that
 * reference is unset, and otherwise passes the color to its Set method.
 */
using UnityEngine;
using Melvator.Data;

using Melvator.Farm;
using Melvator.Model;
using Melvator.Animation;
using Melvator.Effect;

using Melvator.DataModel;
using Melvator.UI.EditMode;
using Melvator.UI.Screen;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UnityUtils;

using StringHelper=Melvator.Util.StringHelper;

public class Architecture : MonoBehaviour {
    public Melvator.Farm.ColorObject ColorObject;
    
    public void ChangeColor (Color color) {
        if (this.ColorObject == null) {
            return;
        }
        this.ColorObject.Set(color);
    }
}

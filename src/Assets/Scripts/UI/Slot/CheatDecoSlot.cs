/*
 * Shows one decoration in the cheat decoration list and lets it be toggled or placed. Setting
 * DecoId loads the decoration icon, or a fallback item icon when that fails, and the localized
 * name. A click toggles the id in the parent CheatDecoUI's selection set. Holding the press for
 * 0.7 seconds runs Build. When the parent's IsOld is true, Build creates a temporary facility and
 * closes the parent; otherwise it earns the decoration through the parent and places the stored
 * facility.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using Melvator;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UI.Large;
using Melvator.Util;
using System.Linq;

namespace Melvator.UI.Slot
{
    public class CheatDecoSlot : ScrollListItem
    {
        private const string CoroutineBuild = "Build";

        public UISprite icon;
        public UILabel label;
        public UISprite Checkicon;

        private string decoId;
        private CheatDecoUI parent;

        public string DecoId
        {
            get
            {
                return this.decoId;
            }
            set
            {
                decoId = value;

                if (!UIHelper.SetDecoIcon(icon, decoId, 1f))
                {
                    UIHelper.SetItemIcon(icon, "red1", 0.6f);
                }

                label.text = L.Facility(decoId);
            }
        }

        public void Start()
        {
            // The parent is looked up once here; OnClick returns early while it is null.
            this.parent = GetComponentInParent<CheatDecoUI>();
        }

        private void OnClick()
        {
            if (null == this.parent)
                return;

            if (this.parent.IsOld)
                return;

            // The check mark is set from the set's contents before the toggle, so it turns on when
            // the id is about to be added and off when it is about to be removed.
            if (null != Checkicon)
            {
                Checkicon.gameObject.SetActive(false == this.parent.SelectedDecoIds.Contains(decoId));
            }

            if (this.parent.SelectedDecoIds.Contains(decoId))
            {
                this.parent.SelectedDecoIds.Remove(decoId);
            }
            else
            {
                this.parent.SelectedDecoIds.Add(decoId);
            }
        }

        /// <summary>
        /// Starts Build by name on press and stops it on release, so a press shorter than 0.7
        /// seconds builds nothing. The name matches CoroutineBuild.
        /// </summary>
        private void OnPress(bool state)
        {
            if (state)
            {
                StartCoroutine("Build");
            }
            else
            {
                StopCoroutine("Build");
            }
        }

        private IEnumerator Build()
        {
            yield return new WaitForSeconds(0.7f);

            if (this.parent.IsOld)
            {
                Farm.Farm.Instance.CreateTempFacility(decoId);

                if (null != this.parent)
                    this.parent.OnClose();
            }
            else
            {
                // Waits for the parent's earn coroutine to finish before looking up the stored
                // facility; if the lookup fails, nothing is placed and the bottom bar stays.
                yield return StartCoroutine(this.parent.EarnDecoCheat(decoId));

                string objId;
                FacilityModel facility;
                if (User.Instance.TryGetStoredFacility(decoId, out objId, out facility))
                {
                    Farm.Farm.Instance.CreateFacility(
                        objId, facility);

                    FarmUI.Instance.bottom.Hide();
                }
            }
        }
    }
}

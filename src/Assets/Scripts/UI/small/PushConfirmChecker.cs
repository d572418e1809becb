/*
 * Decides when to ask the player to allow push notifications, and opens PushConfirmUI to do so.
 * IsCan gathers the conditions, and IsOpened blocks a second popup until PushConfirmUI clears it.
 * On Android, OnInitFarm looks for something finished on the farm, moves the camera to it, and
 * then asks with a message matched to what was found.
 */
using System.Collections.Generic;
using System.Collections;
using Melvator.UnityUtils;
using UnityEngine;
using Melvator.Types;
using Melvator.Data;
using Melvator.Tutorial;
using Melvator.UI;
using Melvator.Farm;
using Melvator.Model;

public class PushConfirmChecker
{
    public const int AosMaxRejectCount = 5;

    /// <summary>
    /// Set when the popup opens, and cleared by PushConfirmUI's buttons or when opening fails.
    /// </summary>
    public static bool IsOpened = false;

    public static bool TryOpenPushConfirmUI(string labelkey, OSType openosType)
    {
        if (IsCan(openosType) == false)
            return false;

        IsOpened = true;

        var ui = UIManager.Instance.Open<PushConfirmUI>();
        if (ui == null)
        {
            IsOpened = false;
            return false;
        }

        ui.SetLabel(L.Get(labelkey));
        return true;
    }

    /// <summary>
    /// Asking is refused when the option is off, a tutorial is active, asking has ended, a popup is
    /// open, or the requested OS differs from the running one. The OS check is skipped for the
    /// Google deploy target.
    /// </summary>
    public static bool IsCan(OSType openosType)
    {
        if(Melvator.SystemOption.IsAskPushConfirm == false)
        {
            return false;
        }

        if(Melvator.Tutorial.Tutorial.Instance.IsActive == true)
        {
            return false;
        }

        if (GameSettings.IsEndAskPush == true)
        {
            return false;
        }

        if(IsOpened == true)
        {
            return false;
        }
        
        if (Melvator.Version.DeployTarget != DeployTargetAOS.Google && Melvator.Version.OSType != openosType)
        {
            return false;
        }

        return true;
    }

    public static IEnumerator OnInitFarm()
    {
        if (IsCan(Melvator.Version.OSType) == false)
        {
            yield break;
        }

        if (Melvator.Version.OSType == OSType.Android)
        {
            GameObject focusObj = null;
            string labelKey = CheckAosPopupCondition(out focusObj);
            if (string.IsNullOrEmpty(labelKey) || focusObj == null)
            {
                yield break;
            }

            // The popup opens 1.65 s after the camera move starts. IsCan is checked again inside
            // TryOpenPushConfirmUI, in case something changed during the wait.
            MainCamera.Instance.MoveTo(focusObj.transform.position, 1.6f);
            yield return new WaitForSeconds(1.65f);
            TryOpenPushConfirmUI(labelKey, Melvator.Version.OSType);
        }
    }

    public static string CheckAosPopupCondition(out GameObject focusObj)
    {
        focusObj = null;

        if(Melvator.Version.OSType != OSType.Android)
        {
            return null;
        }

        // The first match in iteration order wins: a factory that has finished building, a
        // second-track factory with completed items, or a completed field. An adventure in
        // progress with AdvId 2 or more is used only when no facility matches.
        foreach (var each in Melvator.Farm.Farm.Instance.Terrain.Facilities)
        {
            var facility = each.Value;
            if(facility == null)
            {
                continue;
            } 
            else if(facility.Data.Type == FacilityType.Factory)
            {
                if(facility.Model.GetBuildState() == FacilityState.Complete)
                {
                    focusObj = facility.gameObject;
                    return "Push.Aos.BuildComplete";
                }
                else if(facility.Data.Track == FactoryTrackType.Second && facility.Model.GetCompletedCount(User.Instance) > 0)
                {
                    focusObj = facility.gameObject;
                    return "Push.Aos.SpecialComplete";
                }

            }
            else if(facility.Data.Type == FacilityType.Field)
            {
                var field = facility as Melvator.Farm.Field;
                if (field != null && field.State == FacilityState.Complete)
                {
                    focusObj = facility.gameObject;
                    return "Push.Aos.FieldComplete";
                }
            }
        }

        if (User.Instance.AdvQuest != null && User.Instance.AdvQuest.AdvId >= 2 && User.Instance.AdvQuest.IsInProgress())
        {
            focusObj = Melvator.Farm.Farm.Instance.AdvManager.AdvAirship.gameObject;
            return "Push.Aos.AdvComplete";
        }

        return null;
    }
}

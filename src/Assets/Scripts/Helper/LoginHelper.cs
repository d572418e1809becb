using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Login;
using Melvator.Network;
using Melvator.UI;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.Helper
{
    /// <summary>
    /// Keeps the master data (Data/*.qlt under ResourceHelper.Path) as the server has it:
    /// DataCheckInfoAction tells which files differ from the local ones, and they are downloaded.
    /// </summary>
    public static class LoginHelper
    {
        private static ResponseDataInfo dataInfo;

        /// <summary>
        /// Asks the server which master-data files differ from the local ones.
        /// </summary>
        public static IEnumerator LoadMasterData(MonoBehaviour owner)
        {
            yield return owner.StartCoroutine(ResourceHelper.GetMasterDataHashInfoCoroutine());

            var action = new DataCheckInfoAction(User.Instance.Context, Version.ToAppVersion(), ResourceHelper.GetMasterDataHashInfo(), ResourceHelper.GetGameDataVersion());
            var helper = new ActionHelper<ResponseDataInfo>(action, false, false);
            dataInfo = null;
            yield return helper.StartCoroutine(response =>
            {
                dataInfo = response;
                return true;
            });
        }

        /// <summary>
        /// Downloads the files that LoadMasterData found different and keeps the rows to patch at the next reload.
        /// </summary>
        public static IEnumerator DownloadMasterData(MonoBehaviour owner)
        {
            if (dataInfo == null)
            {
                yield break;
            }

            if (dataInfo.UpdateFiles != null)
            {
                foreach (FileCacheInfo file in dataInfo.UpdateFiles.Values)
                {
                    var www = new WWW(file.Url);
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Log.Logger.Instance.LogErrorFormat("LoginHelper", "DownloadMasterData {0} {1}", file.Url, www.error);
                        yield break;
                    }
                    ResourceHelper.SaveText(Path.Combine(ResourceHelper.Path, file.Name), www.text);
                }
            }

            if (GameSettings.SetFlagToRenewQuestData)
            {
                ResourceHelper.SplitAndSaveQuestData();
            }

            List<MasterDataUpdateInfo> updateData = dataInfo.UpdateData;
            ConstData.OnReload = updateData == null || updateData.Count == 0 ? (System.Action)null : () => ConstData.UpdateInstance(updateData);
            dataInfo = null;
        }

        /// <summary>
        /// During play (an event's data may be new): checks, downloads and reloads the master data;
        /// the callback learns whether anything changed.
        /// </summary>
        public static IEnumerator RefreshMasterData(System.Action<bool> callback = null)
        {
            NetworkBehaviour owner = NetworkBehaviour.Instance;
            yield return owner.StartCoroutine(LoadMasterData(owner));

            bool updated = dataInfo != null && ((dataInfo.UpdateFiles != null && dataInfo.UpdateFiles.Count > 0) || (dataInfo.UpdateData != null && dataInfo.UpdateData.Count > 0));
            yield return owner.StartCoroutine(DownloadMasterData(owner));
            updated = updated && dataInfo == null;
            if (updated)
            {
                ConstData.ReloadInstance(true);
                EventConstData.ReloadInstance(true);
                UIHelper.InitLocalScript();
            }

            if (callback != null)
            {
                callback(updated);
            }
        }
    }
}

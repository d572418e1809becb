using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Melvator.Context;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melvator.Tests
{
    /// <summary>
    /// The game's state for a test: the master data of data/ in a fresh persistent-data folder, a clean engine,
    /// and a new player made as the server stand-in makes one.
    /// </summary>
    public static class TestGame
    {
        private static bool isDataCopied;

        public static string RepositoryPath
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Melvator.sln")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        public static void Reset()
        {
            if (!isDataCopied)
            {
                string persistent = Path.Combine(Path.GetTempPath(), "melvator-tests-" + Environment.ProcessId);
                Directory.CreateDirectory(Path.Combine(persistent, "Data"));
                foreach (string file in Directory.GetFiles(Path.Combine(RepositoryPath, "data", "Data")))
                {
                    File.Copy(file, Path.Combine(persistent, "Data", Path.GetFileName(file)), true);
                }
                Application.persistentDataPath = persistent;
                isDataCopied = true;
            }
            EngineLoop.Reset();
            ConstData.ReloadInstance(false);
            EventConstData.ReloadInstance(false);
            CashHelper.Init(new CashHelperClient());
        }

        public static BaseSessionContext NewPlayer()
        {
            Reset();
            return new BaseSessionContext(GameServer.NewPlayer.Create("GUEST:test"));
        }

        /// <summary>
        /// The object id of the user's first facility of the data id.
        /// </summary>
        public static string ObjectIdOf(UserSchema user, string dataId)
        {
            return user.Facility.First(x => x.Value.DataId == dataId).Key;
        }
    }
}

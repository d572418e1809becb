using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Melvator.Context;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.ShopMelvator;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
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
            string persistent = Path.Combine(Path.GetTempPath(), "melvator-tests-" + Environment.ProcessId);
            // copied again after a start that found no server to fetch it from
            if (!isDataCopied || !File.Exists(Path.Combine(persistent, "Data", "UserInitData.qlt")))
            {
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
            return new BaseSessionContext(GameServer.NewPlayer.Create("GUEST:test", Melvator.Version.NumericVersion));
        }

        /// <summary>
        /// The farm's empty grid, as the scene's Farm builds it (Farm.InitWorld): the client's landing check reads it.
        /// </summary>
        public static void NewFarmGrid()
        {
            var farm = new GameObject("Farm").AddComponent<Melvator.Farm.Farm>();
            farm.Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
            farm.Terrain.Init();
        }

        /// <summary>
        /// A Melvator bought from the shop (500 game money): its object id.
        /// </summary>
        public static string BuyMelvator(BaseSessionContext context)
        {
            var response = (ResponseObjectId)new ShopMelvatorBuyAction(context, "30001", "en").Execute();
            Assert.Equal(ResultType.OK, response.Result);
            return response.objectId;
        }

        /// <summary>
        /// Starts the user's random generator from the seed, so that the rules' weighted picks come out the same each run.
        /// </summary>
        public static void SeedRandom(UserSchema user, int seed)
        {
            user.RandomWrapperState = user.RandomSave(new RandomWrapper(seed));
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

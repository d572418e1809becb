/*
 * Provides a logging singleton whose base implementation drops most calls: only the error methods
 * write to the Unity console, and LogException forwards to Common.LogException. Every method is
 * virtual and the instance field is protected, static and writable, so a subclass can override
 * methods and assign itself as the shared instance. Callers such as the JSON store go through
 * Logger.Instance, so with this base instance their info and warning calls produce no output.
 * LogInfo simply pairs a channel with a message.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Melvator.GameAction.LogInfo;
using Melvator.Context;
using Melvator.Schema;
using Melvator.Analytics;
using Melvator.Util;
using Melvator.GameAction;
using UnityEngine;
using Melvator.Types;

namespace Melvator.Log {
    public class LogInfo {
        public LogInfo()
        {}

        public string Channel
        {get; set;}

        public string Message
        {get; set;}
    }

    public class Logger
    {
        protected Logger()
        {}

        /// <summary>
        /// Created when the class is first used; Instance returns whatever this field currently
        /// holds.
        /// </summary>
        protected static Logger _instance = new Logger();

        public static Logger Instance
        {
            get
            {
                return _instance;
            }
        }

        public virtual void Log(string logTag, string message)
        {}

        public virtual void LogFormat(string logTag, string format, params object[] args)
        {}

        public virtual void LogError(string logTag, string message)
        {
            Debug.LogError(string.Format("{0}\t{1}", logTag, message));
        }

        /// <summary>
        /// The format is applied before the tag and a tab are prepended, so tag "Net", format "code
        /// {0}" and argument 5 log Net, a tab, then code 5.
        /// </summary>
        public virtual void LogErrorFormat(string logTag, string format, params object[] args)
        {
            Debug.LogError(string.Format("{0}\t{1}", logTag, string.Format(format,args)));
        }

        public virtual void LogWarning(string logTag, string message)
        {}

        public virtual void LogWarningFormat(string logTag, string format, params object[] args)
        {}

        /// <summary>
        /// Joins tag, info, exception message and stack trace with spaces into one string; the
        /// exception's members are read, so it must not be null.
        /// </summary>
        public virtual void LogException (string logTag, Exception exception, string info) {
            string message = string.Format ("{0} {1} {2} {3}", logTag, info, exception.Message, exception.StackTrace);
            Common.LogException(message, false);
        }

        /// <summary>
        /// These access, action and database log hooks are empty here and take effect only in an
        /// overriding logger.
        /// </summary>
        public virtual void AddAccessLog(string requestType, string responseCode, string version, string uid, string userIP, string logMessage, string elapsedTime)
        {}

        public virtual void WriteActionLog(string uid, string type, Dictionary<string, string> parameters)
        {}

        public virtual void WriteRdbCurrencyHistoryLog(BaseSessionContext context,CurrencyType currencyType, string dataId,string reason,int prevValue,int changeValue,int changeFreeValue,int changePaidValue,int resultValue ,bool isPaidUser)
        {}

		public virtual void WriteRdbLevelUp(BaseSessionContext context)
		{}

		public virtual void WriteRdbChangeMaterialLog(BaseSessionContext context,string changeItemDataId,int prevValue,int changeValue,int resultValue,string logInfo)
		{}

		public virtual void WriteRdbEventNewbieSubmitLog(BaseSessionContext context, int step, string logInfo)
		{}

		public virtual void WriteRdbBoardQuestDiscardLog (BaseSessionContext context, UserSchema user, string index) {}
		public virtual void WriteRdbChangeItemLog(BaseSessionContext context,string changeItemId,int prevVal,int changeVal,int resultVal,string logInfo){}
		public virtual void WriteRdbAreaExpand(BaseSessionContext context, string areaId, int expandAreaCount, List<Data.CountData> material){}
		public virtual void WriteRdbRepairBridge(BaseSessionContext context, string dataId){}
		public virtual void WriteRdbQltons(BaseSessionContext context, string objectId, int level, string reason, string valueName, int prev, int result){}
		public virtual void WriteRdbWareHouseExpand (BaseSessionContext context, string dataId, int level, string infoStrList, int warehouseItemCnt) {}

		public virtual void WriteRdbTimeDiff (BaseSessionContext context, int server, int client, GameAction.ActionBase action) {}
    }
}

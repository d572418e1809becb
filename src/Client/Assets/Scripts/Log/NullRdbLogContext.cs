/*
 * Implements IRdbLogger with an empty LogLandmarkExpUp, so landmark experience logs sent here are
 * discarded.
 */
using Melvator.Context;
using Melvator.Types;
using Melvator.Schema;

namespace Melvator.Log {
	public class NullRdbLogContext : IRdbLogger {
		public NullRdbLogContext () {
		}
		public void LogLandmarkExpUp(string objectId,string dataId,int totalExp,int totalGold,int prevLevel, int resultLevel,int prevExp,int resultExp, string decoList)
		{}
	}
}

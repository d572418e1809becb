/*
 * Parses the "id,count" strings in FixTaskInfoStr into FixTaskInfo entries in FixTaskInfoList.
 */
using System;
using System.Collections.Generic;
using LanneRo;
using Melvator.Util.Json.Converter;

namespace Melvator.Data
{
	/// <summary>
	/// [自動発生]板クエストの固定のクエストを決めるデータ
	/// </summary>
    public class BoardQuestFixTaskData
    {
        /// <summary>
        /// レベル
        /// </summary>
        public string Level{ get; set; }

        /// <summary>
        /// 固定枠スロットのNo
        /// </summary>
        public string Slot{ get; set; }

        /// <summary>
        /// ゲーム内通貨の獲得
        /// </summary>
        public int GameMoneyValue{ get; set; }

        /// <summary>
        /// プレイヤー経験値の獲得
        /// </summary>
        public int ExpValue{ get; set; }
	    
        /// <summary>
        /// 固定のミッションの素材とその素材の足りない個数、単体
        /// </summary>
        public List<string> FixTaskInfoStr{ get; set; }
	
	    /// <summary>
		/// 固定のミッションの素材とその素材の足りない個数
		/// </summary>
		public List<FixTaskInfo> FixTaskInfoList{ get; set; }	
        
		/// <summary>
		/// stringのList をFixTaskInfoのリストに変換するメソッド
		/// </summary>
		public void TrimMaterialListStr()
		{
			// The list is reused and cleared on each call, so calling this again rebuilds it
			// instead of appending to it. FixTaskInfoStr must be non-null.
			if(this.FixTaskInfoList == null)
			{
				this.FixTaskInfoList = new  List<FixTaskInfo>();
			}
			
			if(this.FixTaskInfoList.Count != 0)
			{
				this.FixTaskInfoList.Clear();
			}

			for(int i = 0;i < this.FixTaskInfoStr.Count;i++)
			{

                // An empty entry adds a null marker and stops parsing, so any later entries are
                // ignored.
                if (string.IsNullOrEmpty(this.FixTaskInfoStr[i]))
				{
					this.FixTaskInfoList.Add(null);
                    break;
				}
				
				// For example, "veg01,3" gives DataId "veg01" and Count 3.
				string[] dividebuffer = this.FixTaskInfoStr[i].Split(',');
				
				// Split never returns null. Any entry without exactly two parts adds a null marker
				// and stops parsing.
				if(dividebuffer == null || dividebuffer.Length != 2)
				{
					this.FixTaskInfoList.Add(null);
                    break;
				}
				
				// int.Parse throws when the count part is not an integer.
				this.FixTaskInfoList.Add(new FixTaskInfo{
					DataId = dividebuffer[0],
					Count = int.Parse(dividebuffer[1])
				});
			}		
		}
		
    }

	/// <summary>
	/// One parsed pair of a material id and its count.
	/// </summary>
	public class FixTaskInfo
	{
		public string DataId{get;set;}
		public int Count{get;set;}	
	}
}

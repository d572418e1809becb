using Melvator.Util.Json.Converter;
using LanneRo;

namespace Melvator.Data {
    /// <summary>
    /// キャッシュ割引販売
    /// </summary>
    public class CashDiscountData {
        /// <summary>
        /// プライマリーキー
        /// </summary>
        public int Id{ get; set; }
        
        /// <summary>
        /// 産物ID
        /// </summary>
        public string ProductId {get;set;}
        
        /// <summary>
        /// 表記する名前のキー
        /// </summary>
        public string TitleKey{ get; set; }
                
        /// <summary>
        /// 産物の購入回数
        /// </summary>
        public int Count{ get; set; }
            
        /// <summary>
        /// 割引量
        /// </summary>
        public int Discount{ get; set; }
        
        /// <summary>
        ///出現確率
        /// </summary>
        public int Probability{ get; set; }
        
        /// <summary>
        /// 持続の間隔
        /// </summary>
        public int Duration{ get; set; }
        
        /// <summary>
        /// 再発の間隔
        /// </summary>
        public int Recurrence { get; set; }
        
        /// <summary>
        /// Boolean with no label of its own, unlike the other fields here.
        /// </summary>
        public bool GlobalRecurrence{ get; set; }
        
        /// <summary>
        /// 発生条件
        /// </summary>
        public string Condition { get; set; }
        
        /// <summary>
        /// 有効/無効区別
        /// </summary>
        public bool Enabled { get; set; }
        
    }
}

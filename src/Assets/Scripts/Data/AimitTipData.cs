/*
 * Picks a random tip text key and animation key from weighted rows in ConstData.Instance.AimitTip.
 * Rows are keyed by number strings, and row "0" holds the intro count.
 */
using System.Collections.Generic;
using Melvator.Helper;
using Melvator.Util;

namespace Melvator.Data {
    /// <summary>
    /// ヒントの出現データ
    /// </summary>
    public class AimitTipData {
        public string Id { get; set; }
        public int Count { get; set; }
        public List<int> TypeWeight { get; set; }
        public List<int> AnimWeight { get; set; }

        /// <summary>
        /// ヒントの種類とアニメーションを重みで選び, テキストキーを返す
        /// </summary>
        public static string GetTextKeyAndAnimKey(AimitTipType type, out string animKey) {
            animKey = string.Empty;

            AimitTipData data;
            // The first lookup uses the numeric value of type, and only its TypeWeight list is
            // used.
            if (!ConstData.Instance.AimitTip.TryGetValue(((int)type).ToString(), out data)) {
                return null;
            }

            var typeSelector = new WeightedSelector<int>();
            for (int i = 0; i < data.TypeWeight.Count; i++) {
                // Tip types are numbered from 1. Weight index i stands for type i+1, so weights
                // [5,0,3] can only pick type 1 or type 3.
                typeSelector.Add(i + 1, data.TypeWeight[i]);
            }
            int tipType = typeSelector.Select();

            // From here on, data is the row of the selected tip type, so AnimWeight and Count come
            // from that row.
            if (!ConstData.Instance.AimitTip.TryGetValue(tipType.ToString(), out data)) {
                return null;
            }

            var animSelector = new WeightedSelector<int>();
            for (int i = 0; i < data.AnimWeight.Count; i++) {
                animSelector.Add(i, data.AnimWeight[i]);
            }
            // Pick 0 means no animation, 1 means "Action0" and 2 means "Action1". Any other value
            // leaves animKey empty.
            switch (animSelector.Select()) {
                case 0:
                    animKey = string.Empty;
                    break;
                case 1:
                    animKey = "Action0";
                    break;
                case 2:
                    animKey = "Action1";
                    break;
            }

            int index = RandomHelper.Instance.Next(0, data.Count) + 1;
            // The key joins the enum name of the selected type with the index.
            return string.Format("Aimit.{0}.{1}", (AimitTipType)tipType, index);
        }

        /// <summary>
        /// 導入テキストのキーを返す
        /// </summary>
        public static string GetIntroTextKey() {
            AimitTipData data;
            if (!ConstData.Instance.AimitTip.TryGetValue(0.ToString(), out data)) {
                return null;
            }
            int index = RandomHelper.Instance.Next(0, data.Count) + 1;
            return string.Format("Aimit.Intro.{0}", index);
        }
    }
}

/*
 * An IComparer for ListView sorting that compares the text of the Column subitem of two items, as
 * 64-bit integers when both parse and as strings otherwise, then negates the result for
 * Descending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace PribeTix
{
    /// <summary>
    /// ListViewの並び替え用クラス
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        /// <summary>
        /// 並び替える列番号
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// 並び順
        /// </summary>
        public SortOrder Order { get; set; } = SortOrder.Ascending;

        /// <summary>
        /// ２行の比較（数値の列は数値として比較する）
        /// </summary>
        /// <param name="x">ListViewItem</param>
        /// <param name="y">ListViewItem</param>
        /// <returns>比較結果</returns>
        public int Compare(object x, object y)
        {
            string strX = _ColumnText((ListViewItem)x);
            string strY = _ColumnText((ListViewItem)y);
            long numX, numY;
            int nRet;

            // Both texts must parse: "-45" and "-7" compare as -45 < -7, while "12" against "abc"
            // falls back to a string comparison.
            if (long.TryParse(strX, out numX) && long.TryParse(strY, out numY))
                nRet = numX.CompareTo(numY);
            else
                nRet = string.Compare(strX, strY);

            // Any Order other than Descending, None included, sorts ascending.
            return (Order == SortOrder.Descending) ? -nRet : nRet;
        }

        /// <summary>
        /// 比較する列の文字列を取得する
        /// </summary>
        private string _ColumnText(ListViewItem item)
        {
            // An item with too few subitems compares as the empty string, which sorts before any
            // non-empty text.
            if (Column < item.SubItems.Count)
                return item.SubItems[Column].Text;
            return "";
        }
    }
}

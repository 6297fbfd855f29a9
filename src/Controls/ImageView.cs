/*
 * Supplies a ListView view mode whose appearance comes from theme resources keyed by this runtime
 * type, named ImageView for the view and ImageViewItem for each item container.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImageWord.Controls
{
    /// <summary>
    /// URI指定の画像を表示するビューです。
    /// </summary>
    public class ImageView : ViewBase
    {
        /// <summary>デフォルトスタイル キーを照会します。</summary>
        protected override object DefaultStyleKey
        {
            get { return new ComponentResourceKey(this.GetType(), "ImageView"); }
        }

        /// <summary>項目コンテナの既定スタイル キーを照会します。</summary>
        protected override object ItemContainerDefaultStyleKey
        {
            get { return new ComponentResourceKey(this.GetType(), "ImageViewItem"); }
        }
    }
}

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ImageWord.Service;

namespace ImageWord.Controls
{
    /// <summary>
    /// URIをBitmapImage型へ変換するコンバータクラスです。
    /// </summary>
    public class UriImageConverter : IValueConverter
    {

        /// <summary>
        /// ターゲットのデータ バインディング ソースによって生成された値を変換します。 
        /// </summary>
        /// <param name="value">バインディング ソースのプロパティが生成する値。</param>
        /// <param name="targetType">バインディング ターゲット プロパティの型。</param>
        /// <param name="parameter">使用するコンバータのパラメータ。</param>
        /// <param name="culture">コンバータで使用するカルチャ。</param>
        /// <returns>
        /// ターゲットの値としてバインディング ターゲット プロパティによって直接使用できる値。
        /// 値がnullの場合はnullを返します。
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null path yields no image, so items without a picture render empty instead of
            // throwing.
            if (value == null)
            {
                return null;
            }
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(value.ToString());
            // OnLoad reads the file fully during EndInit so the image file is not left locked and
            // can be deleted or replaced.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();

            return bi;
        }


        /// <summary>
        /// 逆方向の変換はサポートしていません。
        /// </summary>
        /// <param name="value">バインディング ターゲットによって生成された値。</param>
        /// <param name="targetType">変換対象の型。</param>
        /// <param name="parameter">使用するコンバータのパラメータ。</param>
        /// <param name="culture">コンバータで使用するカルチャ。</param>
        /// <returns>値は返しません。</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

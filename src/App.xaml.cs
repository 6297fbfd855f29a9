/*
 * Saves the shared application settings when the application exits, and swallows any exception so
 * a failed write cannot disrupt shutdown.
 */
using System.Windows;

namespace ImageWord
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                AppSettings.Save();
            }
            catch
            {
                // フェイルセーフ。
            }
        }
    }
}

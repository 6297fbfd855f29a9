/*
 * Keeps one shared settings object with the data folder and the last-opened wordbook path, stored
 * as XML in ImageWord\AppSettings.xml under the roaming application-data folder. The first
 * GetInstance call either deserializes that file or, when it is missing, fills in defaults and
 * writes them at once. Later calls return the cached object. Save serializes the cached instance,
 * so GetInstance must have run before it.
 */
using System;
using System.Xml.Serialization;

using System.IO;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

namespace ImageWord
{
    /// <summary>
    /// アプリケーションの設定を管理するクラスです。
    /// </summary>
    [XmlRoot("app-settings")]
    public class AppSettings 
    {
        //staticなフィールド
        private static AppSettings _appSettings;

        /// <summary>
        /// アプリケーション設定オブジェクトを返します。
        /// </summary>
        /// <returns>アプリケーション設定オブジェクト。</returns>
        public static AppSettings GetInstance()
        {
            if (_appSettings != null)
            {
                return _appSettings;
            }

            string settingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + @"\ImageWord\"
                + @"AppSettings.xml";

            //ファイルが存在してない場合は、新規作成。
            if (!File.Exists(settingFilePath))
            {
                _appSettings = new AppSettings();

                DriveInfo[] drives = DriveInfo.GetDrives();

                foreach (DriveInfo drive in drives)
                {
                    // The first fixed drive wins. With a removable A: and a fixed C:, the root C:\
                    // plus ImageWord gives C:\ImageWord and the loop stops. With no fixed drive,
                    // DataDir and PreviousWordbook both stay null.
                    if (drive.DriveType == DriveType.Fixed)
                    {
                        string dataDir = drive.RootDirectory + @"ImageWord";

                        if (!Directory.Exists(dataDir))
                        {
                            Directory.CreateDirectory(dataDir);
                        }

                        _appSettings.DataDir = dataDir;

                        Assembly asm = Assembly.GetEntryAssembly();

                        FileInfo fi = new FileInfo(asm.Location);

                        // The default last wordbook is the sample wordbook file next to the entry
                        // executable. Only the path is stored; whether the file exists is checked
                        // when it is opened.
                        string dirPath = fi.Directory.FullName;
                        
                        string filePath = dirPath + @"\サンプル単語帳.wb";

                        _appSettings.PreviousWordbook = filePath;

                        break;
                    }
                }

                // Writing the defaults now makes the next start take the deserialize branch and
                // keep the same data folder.
                Save();
                
            }
            else
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AppSettings));

                // A missing or malformed document throws here, and the exception reaches the
                // caller with the cache still null.
                using (FileStream fs = new FileStream(settingFilePath, FileMode.Open))
                {
                    _appSettings = serializer.Deserialize(fs) as AppSettings;
                }
            }
            return _appSettings;
        }

        /// <summary>
        /// アプリケーション設定を保存します。
        /// </summary>
        public static void Save()
        {
            string settingDirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + @"\ImageWord";

            // On a first run, GetInstance calls Save before anything else has made this folder, so
            // it is created here.
            if (!Directory.Exists(settingDirPath))
            {
                Directory.CreateDirectory(settingDirPath);
            }
            string settingFilePath = settingDirPath
                + @"\AppSettings.xml";

            XmlSerializer serializer = new XmlSerializer(typeof(AppSettings));

            using (FileStream fs = new FileStream(settingFilePath, FileMode.Create))
            {
                serializer.Serialize(fs, _appSettings);
            }
        }

        /// <summary>単語帳開くデータディレクトリへのパスを取得または設定します。</summary>
        [XmlElement("data-dir")]
        public string DataDir { get; set; }

        /// <summary>最後に開いた単語帳ファイルへのパスを取得または設定します。</summary>
        [XmlElement("previous-wordbook")]
        public string PreviousWordbook { get; set; }
    }
}

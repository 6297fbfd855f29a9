/*
 * Holds the open wordbook and its file path in static fields and carries out creating, loading,
 * adding, updating and deleting words and attaching sounds. Changes copy or delete image and sound
 * files inside the book's own folder, which GetDataDirPath builds from the settings' data folder
 * plus the book's folder name. Each change then rewrites the whole book file through SaveBook.
 * CreateWordBook or LoadBook must run first, because the other methods read the static book and
 * path.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Threading;

namespace ImageWord.Service
{
    /// <summary>
    /// 単語帳ファイルを取り扱うサービスクラスです。
    /// </summary>
    public class BookService
    {
        //staticなフィールド
        private static Wordbook _wordbook;
        /// <summary>
        /// This is the file SaveBook writes to. It is set by CreateWordBook and by a successful
        /// LoadBook.
        /// </summary>
        private static string _bookPath;

        /// <summary>単語帳が更新されたときに発生するイベント。</summary>
        public static event EventHandler WordListChange;

        /// <summary>
        /// 使用している単語帳を取得します。
        /// </summary>
        /// <returns>使用している単語帳。</returns>
        public static Wordbook GetWordBook()
        {
            return _wordbook;
        }

        /// <param name="dataDirPath">内包画像ファイルのルートディレクトリ。</param>
        public void InitializeImageData(string dataDirPath)
        {

        }

        /// <summary>
        /// 新しい単語帳を作成します。
        /// </summary>
        /// <param name="bookPath">単語帳ファイルのパス。</param>
        /// <param name="bookName">単語帳の名前。</param>
        public static void CreateWordBook(string bookPath, string bookName)
        {
            _bookPath = bookPath;
            _wordbook = new Wordbook();

            Guid guid = Guid.NewGuid();
            // DataDirName is still null on the fresh book, so GetDataDirPath yields the data
            // folder plus a backslash. With C:\ImageWord, that gives C:\ImageWord\ followed by the
            // new GUID as the book's folder.
            string dataDirPath = GetDataDirPath() + guid.ToString();

            //単語帳名、ディレクトリ名を設定する。
            Directory.CreateDirectory(dataDirPath);
            _wordbook.BookName = bookName;
            _wordbook.DataDirName = guid.ToString();

            SaveBook();
        }

        /// <summary>
        /// 単語帳を読み込みます。
        /// </summary>
        /// <param name="bookPath">読み込む単語帳へのパス。</param>
        /// <returns>読み込んだ単語帳。</returns>
        public static Wordbook LoadBook(string bookPath)
        {
            Wordbook wordbook = null;
            using (FileStream fs = new FileStream(bookPath, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Wordbook));
                // Deserialize throws on a missing file or invalid XML, and the current book and
                // path are then left unchanged.
                wordbook = serializer.Deserialize(fs) as Wordbook;
            }

            //単語帳を読み込めない場合、戻る。
            if (wordbook == null)
            {
                return null;
            }
            // The book is made current before GetDataDirPath runs, because that method reads
            // DataDirName from the current book.
            _wordbook = wordbook;

            //絶対パス形式で、画像ファイルのパスを参照するようにする。
            string dataDirPath = GetDataDirPath();
            foreach (Wordbook.Word w in wordbook.WordList)
            {
                // ImagePath is relative to the book's folder. For example, folder C:\ImageWord\abc
                // and ImagePath x.png give C:\ImageWord\abc\x.png.
                w.ImageFullPath = dataDirPath + @"\" + w.ImagePath;
            }

            //単語帳ファイルのパス情報を更新する。
            _bookPath = bookPath;

            return wordbook;
        }

        /// <summary>
        /// 単語帳に単語を追加します。
        /// </summary>
        /// <param name="wordText">単語のつづり</param>
        /// <param name="imagePath">画像のパス</param>
        /// <returns>追加できた単語オブジェクト。</returns>
        public static Wordbook.Word AddWord(string wordText, string imagePath)
        {
            Guid guid = Guid.NewGuid();
            string dataDirPath = GetDataDirPath();
            string ex = Path.GetExtension(imagePath);
            // The copy is named with a fresh GUID plus the original extension, so cat.JPG becomes
            // <guid>.JPG and equally named source images do not clash.
            string wordImagePath = guid + ex;
            //単語イメージは、単語帳ディレクトリにコピーする。
            //相対パスを使用して、参照できるようにする。
            string newPath = dataDirPath + @"\" + wordImagePath;
            File.Copy(imagePath, newPath);

            //単語帳に単語を追加する。
            Wordbook.Word w = _wordbook.AddWord(guid.ToString(), wordText, wordImagePath, newPath);
            w.ComputeSize();//サムネイルサイズ算出。

            //単語帳を上書き保存する。
            SaveBook();

            // Subscribers are notified only after the book file has been rewritten, and the sender
            // passed is null.
            if (WordListChange != null)
            {
                WordListChange(null, EventArgs.Empty);
            }

            return w;
        }

        /// <summary>
        /// 単語を更新します。
        /// </summary>
        /// <param name="wordText">単語のつづり。</param>
        /// <param name="word">更新対象の単語。</param>
        public static void UpdateWord(string wordText, Wordbook.Word word)
        {
            word.Text = wordText;

            SaveBook();
        }

        /// <summary>
        /// 単語に音声ファイルを追加します。
        /// </summary>
        /// <param name="soundFilePath">音声ファイルへのパス。</param>
        /// <param name="word">音声ファイルを関連づける単語。</param>
        public static void AddSound(string soundFilePath, Wordbook.Word word)
        {
            // The previous sound is removed first: its name repeats when the extension matches,
            // and the copy below does not overwrite.
            if (!String.IsNullOrEmpty(word.SoundPath))
            {
                string oldPath = GetDataDirPath() + @"\" + word.SoundPath;
                File.Delete(oldPath);
            }

            string ex = Path.GetExtension(soundFilePath);
            // The sound takes the word's id as its name, so id abc and voice.wav give abc.wav in
            // the book folder. Only that relative name is stored on the word.
            string newPath = GetDataDirPath() + @"\" + word.WordId + ex;
            File.Copy(soundFilePath, newPath);
            word.SoundPath = word.WordId + ex;

            SaveBook();
        }

        /// <summary>
        /// 単語リストから単語を削除します。
        /// </summary>
        /// <param name="words">削除する単語。</param>
        public static void DeleteWords(Wordbook.Word[] words) 
        {
            foreach (Wordbook.Word word in words)
            {
                // The word leaves the book before its files are touched. Each delete has its own
                // catch, so a missing image still lets the sound be removed.
                _wordbook.DeleteWord(word);

                //画像ファイルを削除。
                try
                {
                    File.Delete(word.ImageFullPath);
                }
                catch
                {
                }

                try
                {
                    //音声ファイル削除。
                    File.Delete(GetDataDirPath() + @"\" + word.SoundPath);
                }
                catch
                {
                }
            }

            // The book file is rewritten once for the whole batch, after all the removals.
            SaveBook();

            if (WordListChange != null)
            {
                WordListChange(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 単語帳ファイルの保存先になっているディレクトリのパスを取得します。
        /// </summary>
        /// <returns>ルートディレクトリのパス。</returns>
        public static string GetDataDirPath()
        {
            AppSettings appSettings= AppSettings.GetInstance();

            // The current book must be set, because its DataDirName is read. For example, data
            // folder C:\ImageWord and folder name abc give C:\ImageWord\abc.
            return appSettings.DataDir + @"\" + _wordbook.DataDirName;
        }

        /// <summary>
        /// 使用中の単語帳の内容を保存します。
        /// </summary>
        public static void SaveBook()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Wordbook));
            // FileMode.Create truncates the existing book file, so the saved XML reflects only the
            // current in-memory book.
            using (FileStream fs = new FileStream(_bookPath, FileMode.Create))
            {
                serializer.Serialize(fs, _wordbook);
            }
        }

        /// <summary>
        /// 実行している.exeと同じディレクトリの下にある
        /// Dataディレクトリ下の、ファイルを保存しているディレクトリを、
        /// 設定されたデータディレクトリへ移動する。
        /// </summary>
        public static void MoveDataFromAppDir()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string dirPath = Path.GetDirectoryName(asm.Location);
            string from = dirPath + @"\Data";
            string to = AppSettings.GetInstance().DataDir;

            // Each subfolder of the program's Data folder is merged by name into the data folder.
            // A missing target folder is created, its files are copied, and the source folder is
            // then deleted.
            foreach (string dir in Directory.GetDirectories(from))
            {
                bool alreadyExist = false;
                foreach (string existingDir in Directory.GetDirectories(to))
                {
                    if (Path.GetFileName(dir).Equals(Path.GetFileName(existingDir)))
                    {
                        alreadyExist = true;
                        break;
                    }
                }

                if (!alreadyExist)
                {
                    //移動先ディレクトリ内部にない場合
                    Directory.CreateDirectory(to + @"\" + Path.GetFileName(dir));
                }

                //ディレクトリの中のファイルを移動し、移動したファイルと同じ名前をもつファイルは
                //置き換えるようにする。
                string toDir = to + @"\" + Path.GetFileName(dir);
                foreach (string file in Directory.GetFiles(dir))
                {
                    string newFile = toDir + @"\" + Path.GetFileName(file);

                    //ファイルをコピー。
                    File.Copy(file, newFile, true);
                }
                // Because the source is deleted afterwards, later starts find no subfolders left
                // in Data to move.
                Directory.Delete(dir, true);
            }
        }
    }
}

/*
 * Tests BookService and AppSettings against real files in a per-run temporary folder. The static
 * constructor writes a settings file whose DataDir points into that folder, before any test
 * reaches AppSettings.GetInstance. NewBook creates a book that later BookService.GetWordBook calls
 * in the same test then act on, and NewWord adds a word with a picture file to that book and saves
 * it. Most tests change the current book through BookService, then check the result with LoadBook,
 * which reads the book back from its file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ImageWord.Service;
using Xunit;

namespace ImageWord.Tests
{
    /// <summary>
    /// BookService and AppSettings are static, so every test lives in this one class and runs one at a time,
    /// with the settings folder and DataDir in a temporary folder of this process.
    /// </summary>
    public class BookServiceTests
    {
        /// <summary>
        /// The Guid makes the root unique for each run, so leftovers from earlier runs are never
        /// read.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "ImageWordTests-" + Guid.NewGuid());
        private static readonly string DataDir = Path.Combine(Root, "data");
        /// <summary>
        /// The config/ImageWord/AppSettings.xml layout under XDG_CONFIG_HOME is where the file must
        /// sit for GetInstance to read it.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(Root, "config", "ImageWord", "AppSettings.xml");

        static BookServiceTests()
        {
            // Under Mono the ApplicationData folder is XDG_CONFIG_HOME. The settings file is written before the
            // first GetInstance, which otherwise needs the entry assembly that the test runner lacks.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            Directory.CreateDirectory(DataDir);
            // FileMode.Create truncates any existing file, so the settings always start from this
            // one object.
            using (FileStream fs = new FileStream(SettingsFile, FileMode.Create))
            {
                // Only DataDir is set; every other setting keeps its default from the AppSettings
                // constructor.
                new XmlSerializer(typeof(AppSettings)).Serialize(fs, new AppSettings { DataDir = DataDir });
            }
        }

        private static string NewBook(string name = "book")
        {
            // A fresh .wb path keeps tests from sharing a book file; the later GetWordBook calls
            // act on the book created here.
            string bookPath = Path.Combine(Root, Guid.NewGuid() + ".wb");
            BookService.CreateWordBook(bookPath, name);
            return bookPath;
        }

        /// <summary>Adds a word as BookService.AddWord does, with its picture in the book's folder.</summary>
        private static Wordbook.Word NewWord(string text)
        {
            string id = Guid.NewGuid().ToString();
            string imageFullPath = BookService.GetDataDirPath() + @"\" + id + ".png";
            File.WriteAllText(imageFullPath, "png");
            // The relative name id + ".png" is what the book stores; the LoadBook test shows the
            // full path is rebuilt from it on load.
            Wordbook.Word word = BookService.GetWordBook().AddWord(id, text, id + ".png", imageFullPath);
            // The preferred sizes are set only so the word carries the same values it has when
            // added through the app.
            word.PreferredWidth = 120.0;
            word.PreferredHeight = 120.0;
            BookService.SaveBook();
            return word;
        }

        private static string SoundFile(string ext)
        {
            // The contents are not audio; AddSound and LoadBook are only checked for copying and
            // naming, so any bytes do.
            string path = Path.Combine(Root, Guid.NewGuid() + ext);
            File.WriteAllText(path, "sound");
            return path;
        }

        [Fact]
        public void Settings_AreReadFromTheFileAndSavedWithChanges()
        {
            AppSettings settings = AppSettings.GetInstance();
            Assert.Equal(DataDir, settings.DataDir);

            string bookPath = NewBook();
            settings.PreviousWordbook = bookPath;
            // The file is then parsed with a new serializer, so the check covers what Save wrote
            // rather than the cached instance.
            AppSettings.Save();

            using (FileStream fs = new FileStream(SettingsFile, FileMode.Open))
            {
                AppSettings saved = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(fs);
                Assert.Equal(bookPath, saved.PreviousWordbook);
                Assert.Equal(DataDir, saved.DataDir);
            }
        }

        [Fact]
        public void CreateWordBook_WritesTheBookFileAndItsFolder()
        {
            string bookPath = NewBook("どうぶつ");

            Assert.True(File.Exists(bookPath));
            Assert.True(Directory.Exists(Path.Combine(DataDir, BookService.GetWordBook().DataDirName)));
            Wordbook loaded = BookService.LoadBook(bookPath);
            Assert.Equal("どうぶつ", loaded.BookName);
            Assert.Empty(loaded.WordList);
        }

        [Fact]
        public void RenamedBook_IsWhatLoadBookReadsBack()
        {
            string bookPath = NewBook("old");

            BookService.GetWordBook().BookName = "new";
            BookService.SaveBook();

            Assert.Equal("new", BookService.LoadBook(bookPath).BookName);
        }

        [Fact]
        public void LoadBook_ResolvesImagePathsAndRefusesOtherFiles()
        {
            string bookPath = NewBook();
            Wordbook.Word word = NewWord("cat");

            Wordbook loaded = BookService.LoadBook(bookPath);

            Wordbook.Word read = Assert.Single(loaded.WordList);
            Assert.Equal("cat", read.Text);
            // For example, with DataDirName "X" and ImagePath "abc.png", the expected path is
            // DataDir\X\abc.png.
            Assert.Equal(DataDir + @"\" + loaded.DataDirName + @"\" + word.ImagePath, read.ImageFullPath);
            Assert.True(File.Exists(read.ImageFullPath));

            string notABook = SoundFile(".wb");
            // A file holding the word "sound" is not a book; ThrowsAny also accepts subclasses of
            // InvalidOperationException.
            Assert.ThrowsAny<InvalidOperationException>(() => BookService.LoadBook(notABook));
        }

        [Fact]
        public void UpdateWord_IsSavedInTheBookFile()
        {
            string bookPath = NewBook();
            Wordbook.Word word = NewWord("dgo");

            // UpdateWord must save by itself, because the test reloads the book from its file
            // without calling SaveBook.
            BookService.UpdateWord("dog", word);

            Assert.Equal("dog", BookService.LoadBook(bookPath).WordList.Single().Text);
        }

        [Fact]
        public void AddSound_CopiesTheFileAndReplacesTheOldOne()
        {
            string bookPath = NewBook();
            Wordbook.Word word = NewWord("bird");
            string wav = BookService.GetDataDirPath() + @"\" + word.WordId + ".wav";
            string mp3 = BookService.GetDataDirPath() + @"\" + word.WordId + ".mp3";

            BookService.AddSound(SoundFile(".wav"), word);
            Assert.True(File.Exists(wav));
            Assert.Equal(word.WordId + ".wav", BookService.LoadBook(bookPath).WordList.Single().SoundPath);

            // Adding a sound with another extension deletes the old file instead of keeping both,
            // and SoundPath becomes WordId plus the new extension.
            BookService.AddSound(SoundFile(".mp3"), BookService.GetWordBook().WordList.Single());
            Assert.False(File.Exists(wav));
            Assert.True(File.Exists(mp3));
            Assert.Equal(word.WordId + ".mp3", BookService.LoadBook(bookPath).WordList.Single().SoundPath);
        }

        [Fact]
        public void DeleteWords_RemovesWordsAndFilesSavesAndNotifies()
        {
            string bookPath = NewBook();
            Wordbook.Word withSound = NewWord("fish");
            Wordbook.Word withoutSound = NewWord("frog");
            Wordbook.Word kept = NewWord("fox");
            BookService.AddSound(SoundFile(".wav"), withSound);
            // SoundPath is read after AddSound, since AddSound is what sets it to the copied
            // file's name.
            string soundPath = BookService.GetDataDirPath() + @"\" + withSound.SoundPath;
            int changes = 0;
            // WordListChange is static, so the handler is removed in finally to keep it from
            // counting events in later tests.
            EventHandler handler = (s, e) => changes++;
            BookService.WordListChange += handler;
            try
            {
                BookService.DeleteWords(new[] { withSound, withoutSound });
            }
            finally
            {
                BookService.WordListChange -= handler;
            }

            // One event for the whole call, not one per deleted word.
            Assert.Equal(1, changes);
            Assert.False(File.Exists(withSound.ImageFullPath));
            Assert.False(File.Exists(withoutSound.ImageFullPath));
            Assert.False(File.Exists(soundPath));
            // Only the listed words lose their files; the picture of the word kept stays on disk.
            Assert.True(File.Exists(kept.ImageFullPath));
            Assert.Equal(new[] { "fox" }, BookService.LoadBook(bookPath).WordList.Select(w => w.Text));
        }

        [Fact]
        public void MoveDataFromAppDir_MovesTheShippedSampleBookData()
        {
            // Needs the sample book and its Data folder beside the test assembly, and the move
            // removes that folder, so it is present only before the first run.
            string appDir = Path.GetDirectoryName(typeof(BookService).Assembly.Location);
            string samplePath = Path.Combine(appDir, "サンプル単語帳.wb");
            Wordbook loaded = BookService.LoadBook(samplePath);
            string shipped = Path.Combine(appDir, "Data", loaded.DataDirName);
            Assert.True(Directory.Exists(shipped));
            // A folder of the same name already in DataDir is merged into, its files replaced.
            string stale = loaded.WordList[0].ImageFullPath;
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "old");

            BookService.MoveDataFromAppDir();

            Assert.False(Directory.Exists(shipped));
            // The words keep their order, and the object loaded before the move still resolves to
            // the new location.
            Assert.Equal(new[] { "red", "green", "blue" }, loaded.WordList.Select(w => w.Text));
            Assert.All(loaded.WordList, w => Assert.True(File.Exists(w.ImageFullPath)));
            Assert.All(loaded.WordList, w => Assert.StartsWith(DataDir, w.ImageFullPath));
            Assert.NotEqual("old", File.ReadAllText(stale));
        }
    }
}

/*
 * Restores the last wordbook on a background thread when the window loads, and its buttons create,
 * open, edit and test wordbooks and add or delete words. The book itself lives in the static
 * BookService and the last book path lives in the shared AppSettings, so each handler reads state
 * from those instead of keeping its own. The title and button states are refreshed after each
 * change, and a WordListChange subscription keeps the test button in step with additions and
 * deletions. Handlers catch all exceptions, either silently or with a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ImageWord.Service;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using System.Windows.Threading;

namespace ImageWord
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The window opens at 85% of the primary screen in each dimension, for example 1632 by
            // 918 on a 1920 by 1080 screen.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.85;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.85;

            //単語一覧でのイベントに関連づける。
            BookService.WordListChange += new EventHandler(BookService_WordListChange);
        }

        /// <summary>
        /// 単語帳が変更されたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void BookService_WordListChange(object sender, EventArgs e)
        {
            try
            {
                // The test button is enabled only while the current book has at least one word.
                // With no book loaded, the null access is swallowed.
                if (BookService.GetWordBook().WordList.Count != 0)
                {
                    _wordTestBtn.IsEnabled = true;
                }
                else
                {
                    _wordTestBtn.IsEnabled = false;
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// Windowがロードされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //マルチスレッドで実行する。
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                // This body runs on a thread-pool thread, so reading settings, moving data and
                // parsing the book do not block the window. Each control change inside is posted
                // back through Dispatcher.BeginInvoke.
                try
                {
                    AppSettings appSettings = AppSettings.GetInstance();

                    // Folders bundled in the program's Data directory are moved into the
                    // configured data folder before the book is read, so the book's images are in
                    // the place GetDataDirPath points to.
                    BookService.MoveDataFromAppDir();

                    // If the remembered file no longer exists, nothing is loaded and the title and
                    // buttons keep their initial state.
                    if (File.Exists(appSettings.PreviousWordbook))
                    {
                        // LoadBook has already posted the ItemsSource assignment, and this update
                        // is queued after it on the same dispatcher, so both reach the UI in that
                        // order.
                        if (_wordList.LoadBook(appSettings.PreviousWordbook))
                        {
                            //ボタンを有効化する。
                            Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                _addWordBtn.IsEnabled = true;
                                _deleteWordBtn.IsEnabled = true;
                                _updateBookBtn.IsEnabled = true;

                                // BookService already holds the loaded book by the time this runs,
                                // so the count is that of the remembered file.
                                if (BookService.GetWordBook().WordList.Count != 0)
                                {
                                    _wordTestBtn.IsEnabled = true;
                                }
                                else
                                {
                                    _wordTestBtn.IsEnabled = false;
                                }

                            }));
                        }
                        else
                        {
                            //ボタンを無効化する。
                            Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                _addWordBtn.IsEnabled = false;
                                _deleteWordBtn.IsEnabled = false;
                                _wordTestBtn.IsEnabled = false;
                            }));
                        }

                        // After a failed load at startup the shared book can still be null, which
                        // this check skips. The name is read here on the worker thread, and only
                        // the title assignment is posted.
                        if (BookService.GetWordBook() != null)
                        {
                            //ウインドウタイトルを更新する。
                            string bookName = BookService.GetWordBook().BookName;
                            if (bookName != null)
                            {
                                Dispatcher.BeginInvoke(new Action(delegate()
                                {
                                    this.Title = String.Format("イメージで覚える英単語 - {0}", bookName);
                                }));
                            }
                        }
                    }
                }
                catch
                {
                    //フェイルセーフ。
                }
            });
        }

        /// <summary>
        /// 単語削除ボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _deleteWordBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _wordList.DeleteWords();
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// 新規に単語帳を作成するボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _newBookBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BookWindow win = new BookWindow();
                // Only an accepted dialog, where ShowDialog returns true, loads the new book from
                // win.BookPath.
                if (win.ShowDialog().Value)
                {
                    _wordList.LoadBook(win.BookPath);

                    //ウインドウタイトルを更新する。
                    this.Title = String.Format("イメージで覚える英単語 - {0}", BookService.GetWordBook().BookName);

                    WordWindow.CloseAllWindow();

                    // The new path is stored only in memory; App writes it to the settings file
                    // when the application exits.
                    AppSettings.GetInstance().PreviousWordbook = win.BookPath;

                    _updateBookBtn.IsEnabled = true;
                    // Testing stays disabled here, and the WordListChange handler enables it once
                    // the book has a word.
                    _wordTestBtn.IsEnabled = false;
                }
            }
            catch
            {
                MessageBox.Show("新しい単語帳を作成中にエラーが発生しました。",
                    "情報",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// 単語帳情報を更新するボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _updateBookBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BookWindow win = new BookWindow(true);
                // After an accepted dialog only the title is refreshed, read back from the shared
                // book.
                if (win.ShowDialog().Value)
                {
                    //ウインドウタイトルを更新する。
                    this.Title = String.Format("イメージで覚える英単語 - {0}", BookService.GetWordBook().BookName);
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// 単語帳を開くボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _openWordbookBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "単語帳ファイル(*.wb)|*.wb|すべてのファイル(*.*)|*.*";
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog().Value)
                {
                    // A file that fails to load leaves the open book, title and settings as they were.
                    if (!_wordList.LoadBook(openFileDialog.FileName))
                    {
                        // Throwing reuses the catch below, so a failed load shows the same error
                        // message as any other failure in this handler.
                        throw new InvalidDataException();
                    }

                    //ウインドウタイトルを更新する。
                    this.Title = String.Format("イメージで覚える英単語 - {0}", BookService.GetWordBook().BookName);

                    WordWindow.CloseAllWindow();

                    // The chosen path becomes the book restored on the next start, once App saves
                    // the settings at exit.
                    AppSettings.GetInstance().PreviousWordbook = openFileDialog.FileName;

                    _updateBookBtn.IsEnabled = true;

                    // BookService.LoadBook has already replaced the shared book synchronously. The
                    // count is therefore that of the newly opened file, even though the list view
                    // itself is filled later through the dispatcher.
                    if (BookService.GetWordBook().WordList.Count != 0)
                    {
                        _wordTestBtn.IsEnabled = true;
                    }
                    else
                    {
                        _wordTestBtn.IsEnabled = false;
                    }
                }
            }
            catch
            {
                MessageBox.Show("単語帳を開いている途中でエラーが発生しました。",
                    "情報",
                          MessageBoxButton.OK,
                          MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// 単語を追加するボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _addWordBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Images (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp|すべてのファイル(*.*)|*.*";
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog().Value)
                {
                    // The extension is checked again because the All files filter lets any file be
                    // chosen. For example, notes.txt gets the message and no window opens.
                    string ex = Path.GetExtension(openFileDialog.FileName);

                    if (!ex.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)
                        &&
                        !ex.Equals(".jpg", StringComparison.OrdinalIgnoreCase)
                        &&
                        !ex.Equals(".gif", StringComparison.OrdinalIgnoreCase)
                        &&
                        !ex.Equals(".bmp", StringComparison.OrdinalIgnoreCase)
                        &&
                        !ex.Equals(".png", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("扱えない画像フォーマットです。",
                            "情報",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                        return;
                    }

                    // Show, rather than ShowDialog, leaves the main window usable while the word
                    // window is open.
                    WordWindow win = new WordWindow(openFileDialog.FileName);
                    win.Show();
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// テスト開始ボタンがクリックされたときのイベント・ハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _wordTestBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The test window receives this window, and the main window is minimized right
                // after the test window is shown.
                WordTestWindow windowTest = new WordTestWindow(this);
                windowTest.Show();
                //最小化。
                this.WindowState = System.Windows.WindowState.Minimized;
            }
            catch
            {
                //フェイルセーフ。
            }
        }
    }
}

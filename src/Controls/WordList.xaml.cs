/*
 * Shows the current wordbook's words in a list and turns user gestures into wordbook actions.
 * LoadBook reads a file through BookService and hands its word list to the ListView on the UI
 * thread. UpdateList rebinds the shared wordbook after edits, and DeleteWords removes the selected
 * words through BookService after the user confirms. Dropping one image file or double-clicking a
 * word opens a WordWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Xml.Serialization;
using ImageWord.Service;

namespace ImageWord.Controls
{
    /// <summary>
    /// WordList.xaml の相互作用ロジック
    /// </summary>
    public partial class WordList : UserControl
    {
        private string _bookPath;

        public WordList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 保存した単語データを読み込みます。
        /// </summary>
        public bool LoadBook(string bookPath)
        {
            _bookPath = bookPath;

            //別スレッドから実行されるので、Dispatcher経由で行う。

            try
            {
                // BookService.LoadBook runs on the calling thread, which may be a thread-pool
                // thread. Only the ListView assignment is posted to the dispatcher, because WPF
                // controls may be touched only from their own thread. That assignment therefore
                // happens after this method returns, even when it is called from the UI thread.
                Wordbook wordbook = BookService.LoadBook(bookPath);
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    _listView.ItemsSource = wordbook.WordList;
                }));
            }
            catch
            {
                // Any failure while reading or parsing the file, such as a missing path or invalid
                // XML, is reported as false instead of being thrown.
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// ListViewのリストを更新する。
        /// </summary>
        public void UpdateList()
        {
            Wordbook wordbook = BookService.GetWordBook();
            // Clearing first forces the ListView to re-read the items, because assigning the same
            // list object again would not count as a change to ItemsSource.
            _listView.ItemsSource = null;
            _listView.ItemsSource = wordbook.WordList;
        }

        /// <summary>
        /// 単語をリストから削除します。
        /// </summary>
        public void DeleteWords()
        {
            if (_listView.SelectedItems.Count == 0)
            {
                MessageBox.Show("削除する単語を選択してください。",
                "情報",
                      MessageBoxButton.OK,
                      MessageBoxImage.Asterisk);
                return;
            }

            if (MessageBox.Show("削除してよろしいですか?",
            "確認",
                  MessageBoxButton.YesNo,
                  MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // The selection is copied into an array first, so SelectedItems is not being
            // enumerated while BookService removes the words from the list the view is bound to.
            var words = new Wordbook.Word[_listView.SelectedItems.Count];
            int i = 0;
            foreach (object obj in _listView.SelectedItems)
            {
                words[i++] = obj as Wordbook.Word;
            }

            BookService.DeleteWords(words);
        }

        /// <summary>
        /// マウスがListView上をドラッグされたときに発生するイベントのハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _listView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // The drop is refused by default. Only exactly one file with a jpeg, jpg, gif, bmp
                // or png extension switches the effect to Copy; the comparison ignores case, so
                // PHOTO.JPG passes. Several files, non-file data or a file with no extension keep
                // None.
                e.Handled = true;
                e.Effects = DragDropEffects.None;
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];

                if (files != null && files.Length == 1)
                {
                    string file = files[0];
                    string ex = System.IO.Path.GetExtension(file);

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
                        return;
                    }

                    e.Effects = DragDropEffects.Copy;
                    e.Handled = false;
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// マウスがListView上でドロップされたときに発生するイベントのハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _listView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first path is used, and its extension is not checked again. If the data
                // holds no file list, files is null and the resulting exception is swallowed by
                // the catch.
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                
                WordWindow win = new WordWindow(files[0]); 
                win.Show();
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// リスト中のアイテムが左クリックされたときに発生するイベントのハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A press whose original element has no DataContext clears the selection, while a
                // press on an item leaves normal selection alone. A source that is not a
                // FrameworkElement makes ele null and is ignored through the catch.
                FrameworkElement ele = e.OriginalSource as FrameworkElement;
                object obj = ele.DataContext;
                if (obj == null)
                {
                    _listView.SelectedIndex = -1;
                    return;
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }

        /// <summary>
        /// リスト中のアイテムがダブルクリックされたときに発生するイベントのハンドラ。
        /// </summary>
        /// <param name="sender">未使用。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void _listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //例外が出力されたらスルーするように、try-catchで囲む。
                FrameworkElement ele = e.OriginalSource as FrameworkElement;
                // The clicked element inherits its DataContext from its item, so a click that is
                // not on a word yields null and opens nothing.
                Wordbook.Word word = ele.DataContext as Wordbook.Word;
                if (word != null)
                {
                    WordWindow win = new WordWindow(word, this);
                    win.Show();
                }
            }
            catch
            {
                //フェイルセーフ。
            }
        }
    }
}

/*
 * Shows a single word, either to register a new word from an image path or to view, edit and step
 * through the existing words of the current book. The constructor chosen sets the mode: the
 * image-path one turns navigation, sound and pronunciation off, while the word one enables them
 * from the word's position in the book's list. Every open instance is tracked in a static list,
 * added in the constructors and removed when closed, so CloseAllWindow can close them all. Edits
 * are saved through the book service, and the owning list control is asked to refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ImageWord
{
	/// <summary>
	/// WordWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class WordWindow : Window
	{
		/// <summary>
		/// Shared by all instances; holds every window that has not yet closed.
		/// </summary>
		private static List<WordWindow> _windowList = new List<WordWindow>();
		private string _imagePath = null;
		private bool _isNew;
		private Wordbook.Word _word = null;
		/// <summary>
		/// Set only by the detail constructor; a new-word window never reaches the update branch
		/// that uses it.
		/// </summary>
		private Controls.WordList _wordList = null;

		public WordWindow(string imagePath)
		{
			this.InitializeComponent();
			this.InitializeForNew(imagePath);

			_windowList.Add(this);

			_wordText.Focus();
		}

		public WordWindow(Wordbook.Word word, Controls.WordList wordList)
		{
			this.InitializeComponent();
			this.InitializeForDetail(word);
			_wordList = wordList;

			_windowList.Add(this);

			_media.Volume = 1.0;
			_wordText.Focus();
		}

		#region public static void CloseAllWindow()

		/// <summary>
		/// このクラスで作成されたウィンドウをすべて閉じます。
		/// </summary>
		public static void CloseAllWindow()
		{
			// Runs backwards because each Close triggers OnClosed, which removes that window from
			// the list; a forward loop would skip entries.
			for (int i = _windowList.Count - 1; i >= 0; i--)
			{
				WordWindow window = _windowList[i];

				window.Close();
			}
		}

		#endregion

		/// <summary>
		/// 新しい単語を作成する為に初期化します。
		/// </summary>
		private void InitializeForNew(string imagePath)
		{
			_imagePath = imagePath;
			this.InitializeImage();
			_isNew = true;
			this.Title = "新しい単語";
			_updateBtnLabel.Text = "単語を登録する";
			_pronounceBtn.IsEnabled = false;
			_nextBtn.IsEnabled = false;
			_previousBtn.IsEnabled = false;
			_addSoundBtn.IsEnabled = false;
		}


		/// <summary>
		/// 単語を詳しく表示する為に初期化します。
		/// </summary>
		private void InitializeForDetail(Wordbook.Word word)
		{
			_word = word;
			_imagePath = _word.ImageFullPath;
			this.InitializeImage();
			_isNew = false;
			this.Title = string.Format("単語 「{0}」", _word.Text);
			_wordText.Text = word.Text;
			_updateBtnLabel.Text = "変更を適用する";

			if (string.IsNullOrEmpty(_word.SoundPath))
			{
				_pronounceBtn.IsEnabled = false;
			}
			else
			{
				_pronounceBtn.IsEnabled = true;
			}

			Wordbook book = Service.BookService.GetWordBook();
			// Buttons follow the word's place in the book's own order; index 0 disables previous
			// and the last index disables next.
			int index = book.WordList.IndexOf(word);

			//前に単語があるかどうか
			if (index != 0)
			{
				_previousBtn.IsEnabled = true;
			}
			else
			{
				_previousBtn.IsEnabled = false;
			}

			//次に単語があるかどうか
			if (index != book.WordList.Count - 1)
			{
				_nextBtn.IsEnabled = true;
			}
			else
			{
				_nextBtn.IsEnabled = false;
			}
		}

		/// <summary>
		/// 画像を初期化します。
		/// </summary>
		private void InitializeImage()
		{
			// Uses the same fitting rule as the test window: pixel size when both sides are
			// strictly smaller than the grid, else the longer side 10 units short of the grid and
			// the other scaled.
			_mainImage.Visibility = Visibility.Hidden;
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.UriSource = new Uri(_imagePath, UriKind.Absolute);
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.EndInit();
			_mainImage.Source = image;

			//もし、画像が出力エリアに収まる大きさなら、そのまま画像を出力
			if (image.PixelWidth < _imageGrid.Width && image.PixelHeight < _imageGrid.Height)
			{
				_mainImage.Width = image.PixelWidth;
				_mainImage.Height = image.PixelHeight;
			}
			//もし、画像が出力エリアに収まる大きさでなく、かつ、画像がワイド画像なら、出力エリアいっぱいの幅に合わせた画像を表示
			else if (image.PixelWidth >= image.PixelHeight)
			{
				_mainImage.Width = _imageGrid.Width - 10.0;
				_mainImage.Height = Double.NaN;
			}
			//縦画像なら、出力エリアいっぱいの高さに合わせた画像を表示
			else
			{
				_mainImage.Height = _imageGrid.Height - 10.0;
				_mainImage.Width = Double.NaN;
			}

			_mainImage.Visibility = Visibility.Visible;
		}

		protected override void OnClosed(EventArgs e)
		{
			try
			{
				base.OnClosed(e);
				_windowList.Remove(this);
			}
			catch
			{

			}
		}

		private void _updateBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Only blank text is rejected here; the text is trimmed before it is stored.
				if (_wordText.Text.Trim().Length == 0)
				{
					_wordText.Focus();
					_wordText.Text = "";
					MessageBox.Show("単語を入力してください。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				if (_isNew)
				{
					//単語を登録する
					Service.BookService.AddWord(_wordText.Text.Trim(), _imagePath);
					// A new-word window closes after registering, so it never switches into detail
					// mode.
					this.Close();
				}
				else
				{
					//既存単語更新
					Service.BookService.UpdateWord(_wordText.Text.Trim(), _word);

					// Running InitializeForDetail again puts the new text in the title; UpdateList
					// then refreshes the list control passed in.
					this.InitializeForDetail(_word);
					_wordList.UpdateList();

					MessageBox.Show("単語を変更しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			catch
			{
				MessageBox.Show("単語を登録中にエラーが発生しました。", "エラー", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void _nextBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Wordbook book = Service.BookService.GetWordBook();
				int index = book.WordList.IndexOf(_word);

				// The button is disabled on the last word, and any error is swallowed.
				this.InitializeForDetail(book.WordList[index + 1]);
			}
			catch
			{

			}
		}

		private void _previousBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Wordbook book = Service.BookService.GetWordBook();
				int index = book.WordList.IndexOf(_word);

				this.InitializeForDetail(book.WordList[index - 1]);
			}
			catch
			{

			}
		}

		private void _closeBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Close();
			}
			catch
			{

			}
		}

		private void _addSoundBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
				dialog.Multiselect = false;
				dialog.Filter = "wavファイル(*.wav)|*.wav|mp3ファイル(*.mp3)|*.mp3|すべてのファイル(*.*)|*.*";

				if (dialog.ShowDialog().Value)
				{
					string fileName = dialog.FileName;

					//ファイルの拡張子チェック
					string extName = System.IO.Path.GetExtension(fileName);
					// The all-files filter lets any file through, so the extension is checked
					// again ignoring case: '.MP3' passes, '.ogg' does not.
					if (!extName.Equals(".wav", StringComparison.OrdinalIgnoreCase) && !extName.Equals(".mp3", StringComparison.OrdinalIgnoreCase))
					{
						MessageBox.Show("音声ファイルはmp3かwavファイルを指定してください。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}

					// This button is enabled only in detail mode, so _word is set here.
					Service.BookService.AddSound(fileName, _word);
					_pronounceBtn.IsEnabled = true;
					MessageBox.Show("音声ファイルを登録しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			catch
			{
				MessageBox.Show("発音の登録中にエラーが発生しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void _pronounceBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_media.Position = new TimeSpan(0, 0, 0);
				// Playback restarts from zero on each press; the sound path is relative to the
				// book's data directory.
				_media.Source = new Uri(Service.BookService.GetDataDirPath() + @"\" + _word.SoundPath);
				_media.Play();
			}
			catch
			{
				MessageBox.Show("発音の再生中にエラーが発生しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Activate();
			}
			catch
			{

			}
		}
	}
}

/*
 * Runs a spelling test over every word of the current book: the words are put in random order,
 * each image is shown, and the user types the word. Moving between questions first saves the typed
 * text into a map keyed by position in the shuffled list, then InitializeQuestion rebuilds the
 * screen for the new position. Ending the test sets a flag that makes each question read-only with
 * a mark and the correct word, and counts case-insensitive matches. Closing sets the main window
 * back to its normal state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ImageWord
{
	/// <summary>
	/// WordTestWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class WordTestWindow : Window
	{
		/// <summary>
		/// Fixed order for this test; positions in it are the keys of _answerMap and drive the
		/// title and button states.
		/// </summary>
		private List<Wordbook.Word> _shuffledList;
		private string _imagePath;
		private Wordbook.Word _word;
		/// <summary>
		/// Once true it is never reset, so after the end button every question reached by
		/// navigation also shows its result.
		/// </summary>
		private bool _showAnswer;
		private MainWindow _mainWindow = null;

		/// <summary>
		/// Maps a shuffled position to the text typed there; a question never visited has no entry
		/// and scores as wrong.
		/// </summary>
		private Dictionary<int, string> _answerMap;

		public WordTestWindow(MainWindow mainWindow)
		{
			this.InitializeComponent();

			_answerMap = new Dictionary<int, string>();
			_mainWindow = mainWindow;

			//単語をシャッフルする
			ObservableCollection<Wordbook.Word> originalList = Service.BookService.GetWordBook().WordList;
			_shuffledList = new List<Wordbook.Word>();
			List<Wordbook.Word> swapList = new List<Wordbook.Word>();
			swapList.AddRange(originalList);

			Random random = new Random();
			int selectedIndex = 0;
			// Picks a random remaining word each time and removes it, so every word appears once;
			// an empty book closes the window before it is shown.
			while (swapList.Count > 0)
			{
				selectedIndex = random.Next(0, swapList.Count);

				_shuffledList.Add(swapList[selectedIndex]);
				swapList.RemoveAt(selectedIndex);
			}

			if (_shuffledList.Count == 0)
			{
				this.Close();
				return;
			}

			this.InitializeQuestion(_shuffledList[0]);
		}

		/// <summary>
		/// 問題生成
		/// </summary>
		private void InitializeQuestion(Wordbook.Word word)
		{
			_word = word;
			_imagePath = _word.ImageFullPath;
			this.InitializeImage();

			Wordbook book = Service.BookService.GetWordBook();
			// Positions are zero-based, so in a 5-word test the word at index 2 gets a title
			// saying question 3 of 5.
			int index = _shuffledList.IndexOf(word);

			this.Title = string.Format("単語テスト {0}問中 {1}問目", _shuffledList.Count, index + 1);

			//音声がない場合、発音ボタンを非活性する
			if (string.IsNullOrEmpty(_word.SoundPath))
			{
				_pronounceBtn.IsEnabled = false;
			}
			else
			{
				_pronounceBtn.IsEnabled = true;
			}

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

			//回答を入力していたら
			// Answers are kept by shuffled index, so going back to a question shows what was typed
			// for it.
			if (_answerMap.ContainsKey(index))
			{
				_wordText.Text = _answerMap[index];
			}
			else
			{
				_wordText.Text = "";
			}

			//答えを表示する前と後でUIを変える
			if (_showAnswer)
			{
				// The comparison ignores case, so typing 'Apple' for 'apple' gets the circle mark.
				if (_wordText.Text.Equals(word.Text, StringComparison.OrdinalIgnoreCase))
				{
					_answer.Text = string.Format("○ {0}", word.Text);
				}
				else
				{
					_answer.Text = string.Format("× {0}", word.Text);
				}

				_wordText.IsReadOnly = true;
			}
			else
			{
				_answer.Text = "";
				_wordText.IsReadOnly = false;
				_wordText.Focus();
			}
		}

		/// <summary>
		/// 画像を初期化します。
		/// </summary>
		private void InitializeImage()
		{
			// The image keeps its pixel size only when both sides are strictly smaller than the
			// grid; otherwise the longer side is set 10 units short of the grid and the other is
			// NaN so layout scales it, e.g. an 800x600 image gets the grid width minus 10.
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

		private void _endBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Saving first makes the question on screen count in the score and show its mark.
				this.SaveAnswer();
				_showAnswer = true;
				_endBtnLabel.Text = "結果を確認する";
				this.InitializeQuestion(_word);

				//正解数を確認
				int correct = 0;
				foreach (Wordbook.Word wordFromList in _shuffledList)
				{
					int index = _shuffledList.IndexOf(wordFromList);
					if (_answerMap.ContainsKey(index))
					{
						if (wordFromList.Text.Equals(_answerMap[index], StringComparison.OrdinalIgnoreCase))
						{
							correct++;
						}
					}
				}

				MessageBox.Show(string.Format("{0}問中 {1}問正解！", _shuffledList.Count, correct), "結果", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch
			{
				MessageBox.Show("解答中にエラーが発生しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Exclamation);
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

		private void _nextBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The index is read before SaveAnswer so the text is stored under the question
				// being left; the button is disabled on the last question and any error is
				// swallowed.
				int index = _shuffledList.IndexOf(_word);
				this.SaveAnswer();
				this.InitializeQuestion(_shuffledList[index + 1]);
			}
			catch
			{

			}
		}

		private void _previousBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				int index = _shuffledList.IndexOf(_word);
				this.SaveAnswer();
				this.InitializeQuestion(_shuffledList[index - 1]);
			}
			catch
			{

			}
		}

		private void _pronounceBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_media.Position = new TimeSpan(0, 0, 0);
				// The sound path is relative to the book's data directory and is joined with a
				// backslash.
				_media.Source = new Uri(Service.BookService.GetDataDirPath() + @"\" + _word.SoundPath);
				_media.Play();
			}
			catch
			{
				MessageBox.Show("発音の再生中にエラーが発生しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			try
			{
				_mainWindow.WindowState = WindowState.Normal;
			}
			catch
			{

			}
		}

		#region キー入力制御

		private void _wordText_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				//エンターが押されて、かつ、次へボタンが有効なら、次へ移動する
				if (e.Key == Key.Enter)
				{
					if (_nextBtn.IsEnabled)
					{
						// Enter goes through the next button's handler so the answer is saved the
						// same way; on the last question Enter does nothing.
						this._nextBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
					}
				}
			}
			catch
			{

			}
		}

		private void SaveAnswer()
		{
			int questionIndex = _shuffledList.IndexOf(_word);
			_answerMap[questionIndex] = _wordText.Text;
		}

		#endregion
	}
}

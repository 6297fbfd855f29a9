/*
 * Lets the user name a word book, either creating a new book file through a save dialog or
 * renaming the book the book service currently holds and saving it. The bool constructor pre-fills
 * the current book name, and passing true makes Save rename instead of create. A caller checks
 * DialogResult and, after a create, reads BookPath.
 */
using System;
using System.Windows;

namespace ImageWord
{
	/// <summary>
	/// BookWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class BookWindow : Window
	{
		/// <summary>
		/// Set only after a create succeeds, so it stays null after a cancel, an update or a failed
		/// save.
		/// </summary>
		private string _bookPath = null;
		private bool _isUpdate = false;

		public BookWindow()
		{
			this.InitializeComponent();
			_bookName.Focus();
		}

		public BookWindow(bool isUpdate)
		{
			this.InitializeComponent();
			_bookName.Focus();
			_isUpdate = isUpdate;
			_bookName.Text = Service.BookService.GetWordBook().BookName;
		}

		#region プロパティ
		
		/// <summary>
		/// 作成した単語帳ファイルのパスを返します。
		/// </summary>
		public string BookPath
		{
			get { return _bookPath; }
		}

		#endregion

		#region イベント

		private void _saveBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// A name of only spaces counts as empty, and the box is cleared so the user starts
				// from nothing.
				if (_bookName.Text.Trim().Length == 0)
				{
					_bookName.Text = "";
					_bookName.Focus();
					MessageBox.Show("単語帳の名前を入力してください。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				//新規作成
				if (!_isUpdate)
				{
					Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
					dialog.Filter = "単語帳ファイル(*.wb)|*.wb|すべてのファイル(*.*)|*.*";

					if (dialog.ShowDialog().Value)
					{
						Service.BookService.CreateWordBook(dialog.FileName, _bookName.Text);
						this.DialogResult = true;
						_bookPath = dialog.FileName;
						this.Close();
					}
				}
				//更新
				else
				{
					Service.BookService.GetWordBook().BookName = _bookName.Text;
					Service.BookService.SaveBook();

					this.DialogResult = true;
					this.Close();
				}
			}
			catch
			{
				MessageBox.Show("ブックを保存中にエラーが発生しました。", "情報", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private void _cancelBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Close();
			}
			catch
			{

			}
		}

		#endregion
	}
}

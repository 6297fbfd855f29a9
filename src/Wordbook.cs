/*
 * Holds a word book as an XML-serializable model: the book name, a data directory name and an
 * observable list of words. Each word keeps its text, its image and sound paths, and a thumbnail
 * size; the full image path is not serialized and must be set before the size can be computed.
 * When no size is stored, the thumbnail width and height are computed from the image on first
 * read, fitting inside 150 by 120 while keeping the shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Xml.Serialization;

namespace ImageWord
{
	/// <summary>
	/// 単語帳を表現するクラス
	/// </summary>
	[XmlRoot("wordbook")]
	public class Wordbook
	{
		public Wordbook()
		{
			this.WordList = new ObservableCollection<Wordbook.Word>();
		}

		#region プロパティ

		[XmlElement("book-name")]
		public string BookName { get; set; }

		[XmlElement("data-dir-name")]
		public string DataDirName { get; set; }

		/// <summary>
		/// An observable collection raises change notifications on the Add and Remove calls that
		/// AddWord and DeleteWord make.
		/// </summary>
		[XmlArray("word-list")]
		[XmlArrayItem("word")]
		public ObservableCollection<Wordbook.Word> WordList { get; set; }

		#endregion

		#region 単語

		#region Wordbook.Word AddWord(string id, string text, string imagePath, string imageFullPath)

		/// <summary>
		/// 単語を追加します。
		/// </summary>
		public Wordbook.Word AddWord(string id, string text, string imagePath, string imageFullPath)
		{
			Wordbook.Word word = new Wordbook.Word();
			word.WordId = id;
			word.Text = text;
			word.ImagePath = imagePath;
			word.ImageFullPath = imageFullPath;

			this.WordList.Add(word);
			return word;
		}

		#endregion

		#region void DeleteWord(Wordbook.Word word)

		/// <summary>
		/// 単語を削除します。
		/// </summary>
		public void DeleteWord(Wordbook.Word word)
		{
			// Word does not override Equals, so Remove matches by reference; a word not in the
			// list leaves it unchanged.
			this.WordList.Remove(word);
		}
		#endregion

		#region Wordクラス

		/// <summary>
		/// 単語クラス
		/// </summary>
		public class Word
		{
			/// <summary>
			/// Stays Empty until ComputeSize runs, which stops the getters from loading the image
			/// again.
			/// </summary>
			private Size _imageSize = Size.Empty;
			private const double ImageWidth = 150.0;
			private const double ImageHeight = 120.0;

			#region プロパティ

			[XmlElement("word-id")]
			public string WordId { get; set; }

			[XmlElement("text")]
			public string Text { get; set; }

			[XmlElement("image-path")]
			public string ImagePath { get; set; }

			[XmlElement("sound-path")]
			public string SoundPath { get; set; }

			private double _preferredWidth = 0.0;
			[XmlElement("preferred-width")]
			public double PreferredWidth
			{
				get
				{
					//サムネイルのサイズが設定されておらず、画像サイズも未定なら、画像サイズを計算する
					if (_preferredWidth == 0.0 && _imageSize == Size.Empty)
					{
						// Computing fills both dimensions, so a later read of the other property
						// returns the stored value; a non-zero value read from XML skips the image
						// load.
						this.ComputeSize();
					}
					return _preferredWidth;
				}
				set { this._preferredWidth = value; }
			}

			private double _preferredHeight = 0.0;
			[XmlElement("preferred-height")]
			public double PreferredHeight
			{
				get
				{
					//サムネイルのサイズが設定されておらず、画像サイズも未定なら、画像サイズを計算する
					if (_preferredHeight == 0.0 && _imageSize == Size.Empty)
					{
						this.ComputeSize();
					}
					return _preferredHeight;
				}
				set { this._preferredHeight = value; }
			}

			[XmlIgnore]
			public string ImageFullPath { get; set; }

			#endregion

			#region public void ComputeSize()

			/// <summary>
			/// 画像、および、サムネイルのサイズを計算します
			/// </summary>
			public void ComputeSize()
			{
				//画像サイズから、リストに表示する時のサムネイルのサイズを計算する
				//（画像の大きさは150x120ピクセルに収まるように、縦横比は保ったまま表示する）
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				image.UriSource = new Uri(this.ImageFullPath);
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.EndInit();

				//画像が150x120ピクセルに収まる大きさなら、そのまま画像を出力
				if (Wordbook.Word.ImageWidth >= image.PixelWidth
					&& Wordbook.Word.ImageHeight >= image.PixelHeight)
				{
					_imageSize = new Size(image.PixelWidth, image.PixelHeight);
				}
				//画像が150x120ピクセルに収まる大きさでなく、かつ、画像がワイド画像なら、150x120ピクセルいっぱいの幅に合わせた画像を表示
				else if (image.PixelWidth >= image.PixelHeight)
				{
					double width = Wordbook.Word.ImageWidth;
					// Wide images are first fitted to 150 wide: 300x200 gives height 150*200/300 =
					// 100.
					double height = (width * image.PixelHeight) / image.PixelWidth;
					// A nearly square wide image can still come out too tall, so it is fitted to the
					// height instead, keeping its shape.
					if (height > Wordbook.Word.ImageHeight)
					{
						height = Wordbook.Word.ImageHeight;
						// Example: 160x150 gives height 140.6, over 120, so height becomes 120 and
						// width 120*160/150 = 128.
						width = (height * image.PixelWidth) / image.PixelHeight;
					}

					_imageSize = new Size(width, height);
				}
				//縦画像なら、150x120ピクセルいっぱいの高さに合わせた画像を表示
				else
				{
					double height = Wordbook.Word.ImageHeight;
					// Tall images fix height at 120: 100x200 gives width 120*100/200 = 60.
					double width = (height * image.PixelWidth) / image.PixelHeight;
					if (width > Wordbook.Word.ImageWidth)
					{
						width = Wordbook.Word.ImageWidth;
					}

					_imageSize = new Size(width, height);
				}

				// Both fields are overwritten, so a value read from XML is replaced once the size
				// is computed.
				this._preferredWidth = _imageSize.Width;
				this._preferredHeight = _imageSize.Height;
			}

			#endregion
		}

		#endregion

		#endregion
	}
}

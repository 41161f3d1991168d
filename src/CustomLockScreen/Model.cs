using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace CustomLockScreen
{
	public class CustomScreensCollection
	{
		public List<CustomScreen> screens = new List<CustomScreen>();
	}

	/// <summary>
	/// A lock screen: its elements, background picture or colour, the lock screen's own parts shown on it, its
	/// preview, and the history of changes to its elements for undo. Pictures are files in isolated storage.
	/// </summary>
	public class CustomScreen
	{
		public List<CustomElement> elements = new List<CustomElement>();
		public bool standard;
		public bool showZuneControls = true;
		public bool showDateControls = true;
		public bool showCalendar = true;
		public Color backgroundColor = Colors.Black;
		public int width = 480;
		public int height = 800;
		public Color frameTransparentColor;

		/// <summary>
		/// Not serialized; it is not kept with the saved screen.
		/// </summary>
		[XmlIgnore]
		public BitmapSource frame;

		/// <summary>
		/// XmlSerializer writes only public members, so these and the history are not saved, and
		/// undo does not survive a reload.
		/// </summary>
		private StoredImage _preview = new StoredImage();
		private StoredImage _background = new StoredImage();
		private List<HistoryItem> history = new List<HistoryItem>();

		/// <summary>
		/// Public so the file name is serialized; the picture itself stays in isolated storage.
		/// </summary>
		public string previewFile
		{
			get { return _preview.file; }
			set { _preview.file = value; }
		}

		public string backgroundFile
		{
			get { return _background.file; }
			set { _background.file = value; }
		}

		[XmlIgnore]
		public BitmapSource preview
		{
			get { return _preview.Get(); }
			set { _preview.Set(value); }
		}

		[XmlIgnore]
		public bool hasPreview
		{
			get { return _preview.Has; }
		}

		[XmlIgnore]
		public BitmapSource background
		{
			get { return _background.Get(); }
			set { _background.Set(value); }
		}

		[XmlIgnore]
		public bool hasBackground
		{
			get { return _background.Has; }
		}

		public void SaveImages()
		{
			_preview.Save();
			_background.Save();
			foreach (CustomElement element in elements)
				element.SaveImages();
		}

		/// <summary>
		/// Gives a copy of a screen (made through XmlSerializer) picture files of its own.
		/// </summary>
		public void RenewImages()
		{
			_preview.Renew();
			_background.Renew();
			foreach (CustomElement element in elements)
				element.RenewImages();
		}

		public void DeleteImages()
		{
			_preview.Delete();
			_background.Delete();
			foreach (CustomElement element in elements)
				element.DeleteImages();
		}

		#region History

		private enum HistoryAction { Add, Delete, Order, Edit }

		private class HistoryItem
		{
			public HistoryAction action;
			public CustomElement element;
			public int index;
			public CustomElement copy;
			public bool withSource;
			public BitmapSource source;
		}

		public void SaveToHistoryAfterAdd(CustomElement elem)
		{
			history.Add(new HistoryItem { action = HistoryAction.Add, element = elem });
		}

		public void SaveToHistoryAndDelete(CustomElement elem)
		{
			// The index is read before Remove, so undo can put the element back at the same place.
			history.Add(new HistoryItem { action = HistoryAction.Delete, element = elem, index = elements.IndexOf(elem) });
			elements.Remove(elem);
		}

		public void SaveToHistoryBeforDropBack(CustomElement elem)
		{
			SaveToHistoryBeforMove(elem);
		}

		public void SaveToHistoryBeforDropTop(CustomElement elem)
		{
			SaveToHistoryBeforMove(elem);
		}

		private void SaveToHistoryBeforMove(CustomElement elem)
		{
			history.Add(new HistoryItem { action = HistoryAction.Order, element = elem, index = elements.IndexOf(elem) });
		}

		/// <summary>
		/// Keeps the element as it is before an edit; withSource keeps its picture too, for an edit that may replace it.
		/// </summary>
		public void SaveToHistoryBeforEdit(CustomElement elem, bool withSource = false)
		{
			// Copy is shallow, so the copy shares the element's StoredImage; the picture is
			// therefore held separately in source.
			history.Add(new HistoryItem { action = HistoryAction.Edit, element = elem, copy = elem.Copy(), withSource = withSource, source = withSource ? elem.source : null });
		}

		/// <summary>
		/// Undoes the newest change; an edit that changed nothing is passed over. False when nothing is left to undo.
		/// </summary>
		public bool RestoreHistoryItem()
		{
			while (history.Count > 0)
			{
				HistoryItem item = history[history.Count - 1];
				history.RemoveAt(history.Count - 1);
				switch (item.action)
				{
					case HistoryAction.Add:
						elements.Remove(item.element);
						return true;
					case HistoryAction.Delete:
						// Later deletions may have shortened the list; index 5 with 3 elements
						// inserts at 3, the end.
						elements.Insert(Math.Min(item.index, elements.Count), item.element);
						return true;
					case HistoryAction.Order:
						elements.Remove(item.element);
						elements.Insert(Math.Min(item.index, elements.Count), item.element);
						return true;
					default:
						if (item.element.SameAs(item.copy) && (!item.withSource || item.element.source == item.source))
							continue;
						item.element.CopyFrom(item.copy);
						if (item.withSource)
							item.element.source = item.source;
						return true;
				}
			}
			return false;
		}

		#endregion
	}

	/// <summary>
	/// A shape or a text on a lock screen. A shape's photo fill is a file in isolated storage.
	/// </summary>
	public class CustomElement
	{
		public enum CustomElementType
		{
			Rect,
			Ellipse,
			Path,
			Text,
			/// <summary>
			/// Rectangle is another name for Rect and has the same value.
			/// </summary>
			Rectangle = Rect
		}

		public CustomElementType type;
		public double left;
		public double top;
		public double width;
		public double height;
		public double border;
		public double rotation;
		public double rotation3Dx;
		public double rotation3Dy;
		/// <summary>
		/// Opacity starts fully opaque; the other numbers start at zero.
		/// </summary>
		public double opacity = 1;
		public Color color;
		public ShapeTools.ShapeType pathtype;
		public string text;
		public double fontsize;
		public Color textcolor;
		public bool isbold;
		public bool isitalic;
		public string fontfamily;

		private StoredImage _source = new StoredImage();

		public CustomElement()
		{
		}

		public CustomElement(CustomElementType type, double left, double top, double width, double height, double border, BitmapSource source)
			: this(type, left, top, width, height, border, 0, source)
		{
		}

		public CustomElement(CustomElementType type, double left, double top, double width, double height, double border, double rotation, BitmapSource source)
		{
			this.type = type;
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			this.border = border;
			this.rotation = rotation;
			if (source != null)
				this.source = source;
		}

		/// <summary>
		/// A text; its height comes from its font size when it is first drawn.
		/// </summary>
		public CustomElement(string text, double left, double top, double width, double fontsize, Color textcolor)
		{
			this.type = CustomElementType.Text;
			this.text = text;
			this.left = left;
			this.top = top;
			this.width = width;
			this.fontsize = fontsize;
			this.textcolor = textcolor;
		}

		public string sourceFile
		{
			get { return _source.file; }
			set { _source.file = value; }
		}

		[XmlIgnore]
		public BitmapSource source
		{
			get { return _source.Get(); }
			set { _source.Set(value); }
		}

		[XmlIgnore]
		public bool hasSource
		{
			get { return _source.Has; }
		}

		public void SaveImages()
		{
			_source.Save();
		}

		public void RenewImages()
		{
			_source.Renew();
		}

		public void DeleteImages()
		{
			_source.Delete();
		}

		internal CustomElement Copy()
		{
			return (CustomElement)MemberwiseClone();
		}

		internal bool SameAs(CustomElement other)
		{
			// GetFields returns only public instance fields, so _source is neither compared nor
			// copied; a new public field joins both the comparison and undo.
			return GetType().GetFields().All(f => Equals(f.GetValue(this), f.GetValue(other)));
		}

		internal void CopyFrom(CustomElement other)
		{
			foreach (var field in GetType().GetFields())
				field.SetValue(this, field.GetValue(other));
		}
	}

	/// <summary>
	/// A picture kept as a JPEG file in isolated storage: read when first asked for, written when saved after a change.
	/// </summary>
	internal class StoredImage
	{
		public string file;
		private BitmapSource image;
		private bool changed;

		private static IsolatedStorageFile Store
		{
			get { return IsolatedStorageFile.GetUserStoreForApplication(); }
		}

		public bool Has
		{
			// After Set(null), the stored file no longer counts, even though its name is still
			// kept.
			get { return image != null || (file != null && !changed); }
		}

		public BitmapSource Get()
		{
			if (image == null && file != null && !changed)
			{
				// FileMode.Open throws when the file no longer exists.
				using (IsolatedStorageFileStream stream = Store.OpenFile(file, FileMode.Open))
				{
					BitmapImage bitmap = new BitmapImage();
					bitmap.SetSource(stream);
					image = bitmap;
				}
			}
			return image;
		}

		public void Set(BitmapSource value)
		{
			image = value;
			changed = true;
		}

		public void Save()
		{
			if (!changed)
				return;
			if (image == null)
			{
				// A picture cleared with Set(null) removes its file on save.
				Delete();
			}
			else
			{
				if (file == null)
					file = NewFileName();
				// Quality 90 with orientation 0; a source that is not writeable is first copied
				// into a WriteableBitmap.
				WriteableBitmap bitmap = image as WriteableBitmap ?? new WriteableBitmap(image);
				// CreateFile replaces any file already under this name.
				using (IsolatedStorageFileStream stream = Store.CreateFile(file))
					bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 90);
			}
			changed = false;
		}

		/// <summary>
		/// A picture shared with the original after a copy gets a file of its own.
		/// </summary>
		public void Renew()
		{
			if (file == null)
				return;
			// An unsaved new picture must not overwrite the original's file, so the name is
			// dropped and Save creates a fresh one.
			if (changed)
			{
				file = null;
				return;
			}
			string copy = NewFileName();
			Store.CopyFile(file, copy);
			file = copy;
		}

		public void Delete()
		{
			if (file != null && Store.FileExists(file))
				Store.DeleteFile(file);
			file = null;
		}

		private static string NewFileName()
		{
			// "N" gives 32 hex digits without hyphens, so names never collide with an existing
			// file in practice.
			return "image_" + Guid.NewGuid().ToString("N") + ".jpg";
		}
	}

	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		private static AppResources localizedResources = new AppResources();

		public AppResources LocalizedResources { get { return localizedResources; } }
	}
}

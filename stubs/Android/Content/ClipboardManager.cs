// Stand-in for Android.Content.ClipboardManager and ClipData (Mono.Android): the device clipboard.
using System.Collections.Generic;

namespace Android.Content
{
	public class ClipboardManager : Java.Lang.Object
	{
		internal ClipboardManager()
		{
		}

		public ClipData PrimaryClip { get; set; }
	}

	public class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item>();

		/// <summary>
		/// mimeTypes is ignored here, whereas Android keeps them in the clip's ClipDescription.
		/// </summary>
		public ClipData(string label, string[] mimeTypes, Item item)
		{
			Label = label;
			items.Add(item);
		}

		public string Label { get; }

		public int ItemCount
		{
			get { return items.Count; }
		}

		public Item GetItemAt(int index)
		{
			return items[index];
		}

		public static ClipData NewPlainText(string label, string text)
		{
			return new ClipData(label, new[] { "text/plain" }, new Item(text));
		}

		public class Item : Java.Lang.Object
		{
			public Item(string text)
			{
				Text = text;
			}

			public Item(Android.Net.Uri uri)
			{
				Uri = uri;
			}

			public string Text { get; }

			public Android.Net.Uri Uri { get; }
		}
	}
}

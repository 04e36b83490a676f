// Stand-in for Android.Database.ICursor (Mono.Android): rows of a content query.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Database
{
	/// <summary>
	/// Only a few of Android's cursor members are declared here.
	/// </summary>
	public interface ICursor : IJavaObject, IDisposable
	{
		bool MoveToFirst();

		bool MoveToNext();

		int GetColumnIndexOrThrow(string columnName);

		string GetString(int columnIndex);

		int GetInt(int columnIndex);

		long GetLong(int columnIndex);
	}

	/// <summary>A cursor over rows held in memory (the stand-in's content queries answer with it).</summary>
	internal sealed class RowsCursor : Java.Lang.Object, ICursor
	{
		readonly string[] columns;
		readonly List<object[]> rows;
		int position = -1;

		public RowsCursor(string[] columns, List<object[]> rows)
		{
			this.columns = columns;
			this.rows = rows;
		}

		public bool MoveToFirst()
		{
			position = 0;
			return rows.Count > 0;
		}

		public bool MoveToNext()
		{
			if (position < rows.Count)
				position++;
			return position < rows.Count;
		}

		public int GetColumnIndexOrThrow(string columnName)
		{
			int index = Array.IndexOf(columns, columnName);
			if (index < 0)
				throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
			return index;
		}

		object Value(int columnIndex)
		{
			if (position < 0 || position >= rows.Count)
				throw new CursorIndexOutOfBoundsException("Index " + position + " requested, with a size of " + rows.Count);
			return rows[position][columnIndex];
		}

		public string GetString(int columnIndex)
		{
			var value = Value(columnIndex);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public int GetInt(int columnIndex)
		{
			var value = Value(columnIndex);
			return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public long GetLong(int columnIndex)
		{
			var value = Value(columnIndex);
			return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}
	}

	public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
	{
		public CursorIndexOutOfBoundsException(string message) : base(message)
		{
		}
	}
}

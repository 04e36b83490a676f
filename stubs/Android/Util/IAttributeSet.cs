// Stand-in for Android.Util.IAttributeSet (Mono.Android): the attributes of one XML element, raw names (prefix dropped) and raw values.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
	/// <summary>
	/// Declares only part of Android's AttributeSet; the real interface also has members such as
	/// GetAttributeIntValue and GetAttributeFloatValue, which this stub lacks.
	/// </summary>
	public interface IAttributeSet : IJavaObject
	{
		int AttributeCount { get; }

		string GetAttributeName(int index);

		string GetAttributeValue(int index);

		bool GetAttributeBooleanValue(int index, bool defaultValue);

		int GetAttributeResourceValue(int index, int defaultValue);

		string ClassAttribute { get; }

		string PositionDescription { get; }
	}

	// The attribute set of one element of a layout or menu file, as the inflater reads it.
	public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly List<KeyValuePair<string, string>> attributes;
		readonly List<string> namespaces;

		public XmlAttributeSet(string elementName, string position)
		{
			ElementName = elementName;
			PositionDescription = position;
			attributes = new List<KeyValuePair<string, string>>();
			namespaces = new List<string>();
		}

		public string ElementName { get; }

		public string PositionDescription { get; }

		public void Add(string namespaceURI, string name, string value)
		{
			attributes.Add(new KeyValuePair<string, string>(name, value));
			namespaces.Add(namespaceURI ?? "");
		}

		public int AttributeCount
		{
			get { return attributes.Count; }
		}

		public string GetAttributeName(int index)
		{
			return attributes[index].Key;
		}

		public string GetAttributeValue(int index)
		{
			return attributes[index].Value;
		}

		int IndexOf(string namespaceURI, string name)
		{
			for (int i = 0; i < attributes.Count; i++)
				if (attributes[i].Key == name && (namespaceURI == null || namespaces[i] == namespaceURI))
					return i;
			return -1;
		}

		public bool GetAttributeBooleanValue(int index, bool defaultValue)
		{
			return AttributeValues.ParseBoolean(attributes[index].Value, defaultValue);
		}

		// A reference ("@string/name", "@123") as its resource id; else the default.
		public int GetAttributeResourceValue(int index, int defaultValue)
		{
			var value = attributes[index].Value;
			int id = value != null && value.StartsWith("@") ? Android.Runtime.ResourceReader.ResolveReference(value) : 0;
			return id != 0 ? id : defaultValue;
		}

		public string ClassAttribute
		{
			get
			{
				int index = IndexOf(null, "class");
				return index < 0 ? null : attributes[index].Value;
			}
		}
	}
}

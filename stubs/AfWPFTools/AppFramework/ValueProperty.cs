// Stand-in for the NGStudio host: value property bags, persisted per bag name under %LOCALAPPDATA%\NGStudio-StandIn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Braveren.AppFramework
{
	/// <summary>A value of a <see cref="ValuePropertyBag"/>, by id.</summary>
	public abstract class ValueProperty
	{
		protected ValueProperty(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		/// <summary>The value as stored in the bag's file.</summary>
		internal abstract string Text { get; set; }
	}

	public class ValuePropertyString : ValueProperty
	{
		public ValuePropertyString(string id, string name, string hint, string value, bool visible, bool editable, bool readOnly, bool multiLine, string category, object tag)
			: base(id)
		{
			Value = value;
		}

		public string Value { get; set; }

		internal override string Text
		{
			get { return Value; }
			set { Value = value; }
		}
	}

	public class ValuePropertyBool : ValueProperty
	{
		public ValuePropertyBool(string id, string name, string hint, bool value, bool visible, bool editable, bool readOnly, object category, object tag)
			: base(id)
		{
			Value = value;
		}

		public ValuePropertyBool(string id, string name, bool value, bool visible, bool editable, bool readOnly, object category, object tag)
			: this(id, name, null, value, visible, editable, readOnly, category, tag)
		{
		}

		public bool Value { get; set; }

		internal override string Text
		{
			get { return Value.ToString(CultureInfo.InvariantCulture); }
			set { Value = bool.Parse(value); }
		}
	}

	public class ValuePropertyItemList : ValueProperty
	{
		private readonly List<string> _items = new List<string>();

		public ValuePropertyItemList(string id, string name, string hint, bool visible, bool editable, bool readOnly, object category, object tag)
			: base(id)
		{
		}

		public void AddItem(string item)
		{
			_items.Add(item);
		}

		public int SelectedItem { get; set; }

		internal override string Text
		{
			get { return SelectedItem.ToString(CultureInfo.InvariantCulture); }
			set { SelectedItem = int.Parse(value, CultureInfo.InvariantCulture); }
		}
	}

	/// <summary>
	/// Properties by id. A property added to a named bag takes the value saved by <see cref="Save"/> under its id.
	/// </summary>
	public class ValuePropertyBag
	{
		private readonly List<ValueProperty> _properties = new List<ValueProperty>();
		private Dictionary<string, string> _saved;

		public string Name { get; set; }

		public void AddProperty(ValueProperty p)
		{
			string text;
			if (SavedValues.TryGetValue(p.Id, out text))
			{
				try
				{
					p.Text = text;
				}
				catch (FormatException)
				{
				}
			}
			_properties.Add(p);
		}

		public ValueProperty GetProperty(string id)
		{
			return _properties.Find(p => p.Id == id);
		}

		/// <summary>Writes every property's value to the bag's file.</summary>
		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ValuePropertyBag");
			doc.AppendChild(root);
			foreach (ValueProperty p in _properties)
			{
				XmlElement e = doc.CreateElement("Property");
				e.SetAttribute("id", p.Id);
				e.InnerText = p.Text ?? string.Empty;
				root.AppendChild(e);
				SavedValues[p.Id] = p.Text;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			doc.Save(FilePath);
		}

		private string FilePath
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NGStudio-StandIn"), Name + ".xml");
			}
		}

		private Dictionary<string, string> SavedValues
		{
			get
			{
				if (_saved == null)
				{
					_saved = new Dictionary<string, string>();
					if (!string.IsNullOrEmpty(Name) && File.Exists(FilePath))
					{
						try
						{
							XmlDocument doc = new XmlDocument();
							doc.Load(FilePath);
							foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Property"))
								_saved[e.GetAttribute("id")] = e.InnerText;
						}
						catch (XmlException)
						{
						}
					}
				}
				return _saved;
			}
		}
	}
}

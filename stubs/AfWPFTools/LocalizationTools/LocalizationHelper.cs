// Stand-in for the NGStudio host: localization, read from the "*.Strings.resources" of the loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Braveren.LocalizationTools
{
	public static class LocalizationHelper
	{
		private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
		private static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

		/// <summary>The text of a key, or the key itself when no loaded assembly has it.</summary>
		public static string GetString(string key)
		{
			lock (_strings)
			{
				string text;
				if (_strings.TryGetValue(key, out text))
					return text;
				if (ScanNewAssemblies() && _strings.TryGetValue(key, out text))
					return text;
			}
			return key;
		}

		/// <summary>The (relative) location of the string dictionary of the type's assembly: "&lt;assembly&gt;/&lt;resource&gt;".</summary>
		public static Uri GetLocalizationDictionaryUri(Type type)
		{
			string resource = Array.Find(type.Assembly.GetManifestResourceNames(),
				name => name.EndsWith(".Strings.resources", StringComparison.Ordinal));
			return new Uri(type.Assembly.GetName().Name + "/" + resource, UriKind.Relative);
		}

		private static bool ScanNewAssemblies()
		{
			bool added = false;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!_scanned.Add(assembly) || assembly.IsDynamic)
					continue;
				foreach (string name in assembly.GetManifestResourceNames())
				{
					if (!name.EndsWith(".Strings.resources", StringComparison.Ordinal))
						continue;
					using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(name)))
					{
						IDictionaryEnumerator entry = reader.GetEnumerator();
						while (entry.MoveNext())
						{
							string text = entry.Value as string;
							if (text != null)
							{
								_strings[(string)entry.Key] = text;
								added = true;
							}
						}
					}
				}
			}
			return added;
		}
	}

	/// <summary>Localizes objects with the strings of a dictionary.</summary>
	public class ObjectLocalizationConverter
	{
		public ObjectLocalizationConverter(Uri dictionary)
		{
			Dictionary = dictionary;
		}

		public Uri Dictionary { get; private set; }
	}

	/// <summary>Shows enum values as the text of the key "&lt;enum type full name&gt;.&lt;value&gt;".</summary>
	public class EnumLocalizationConverter : EnumConverter
	{
		public EnumLocalizationConverter(Type type)
			: base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
			{
				string key = value.GetType().FullName + "." + value;
				string text = LocalizationHelper.GetString(key);
				if (text != key)
					return text;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

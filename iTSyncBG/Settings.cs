/*
 * Keeps one XML settings document in memory. It is loaded from the file when the file exists and
 * otherwise starts as an empty Settings root. Reads and writes touch only that copy until Save
 * writes it out.
 */
namespace pridaLia.iTSyncBG
{
	using System.IO;
	using System.Xml;

	/// <summary>
	/// A settings file, as &lt;Settings&gt;&lt;section&gt;&lt;key&gt;value&lt;/key&gt;&lt;/section&gt;&lt;/Settings&gt;.
	/// A value it does not hold reads as string.Empty.
	/// </summary>
	public class Settings
	{
		private string fileName;
		private XmlDocument document = new XmlDocument();

		public Settings(string fileName)
		{
			this.fileName = fileName;
			if (File.Exists(fileName))
				document.Load(fileName);
			else
				document.AppendChild(document.CreateElement("Settings"));
		}

		public string GetValue(string section, string key)
		{
			// Section and key are joined into a relative XPath, so both must be plain element
			// names.
			XmlNode node = document.DocumentElement.SelectSingleNode(section + "/" + key);
			return node == null ? string.Empty : node.InnerText;
		}

		public void SetValue(string section, string key, string value)
		{
			// The indexer finds the first child element with that name, and a missing section or
			// key is appended. Setting an existing key replaces its text.
			XmlNode sectionNode = document.DocumentElement[section] ?? document.DocumentElement.AppendChild(document.CreateElement(section));
			XmlNode keyNode = sectionNode[key] ?? sectionNode.AppendChild(document.CreateElement(key));
			keyNode.InnerText = value;
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			document.Save(fileName);
		}
	}
}

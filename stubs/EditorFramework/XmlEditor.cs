// Stand-in for the route editor's API (EditorFramework): a route file opened as its XML form.
// Every .bin file of an install folder here holds the XML that the editor would read from it.
using System.Xml;

namespace EditorFramework
{
	public class XmlEditor
	{
		private readonly string path;

		private XmlEditor(string path, XmlDocument document)
		{
			this.path = path;
			Document = document;
		}

		/// <summary>Null when the file is missing or is not XML.</summary>
		public static XmlEditor Create(string path)
		{
			try
			{
				var document = new XmlDocument();
				document.Load(path);
				return new XmlEditor(path, document);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		public XmlDocument Document { get; private set; }

		public XmlNode this[string xpath]
		{
			get { return Document.SelectSingleNode(xpath); }
		}

		public XmlNodeList GetNodes(string xpath)
		{
			return Document.SelectNodes(xpath);
		}

		public void Save()
		{
			Document.Save(path);
		}
	}
}

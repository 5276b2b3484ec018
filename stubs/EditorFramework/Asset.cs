// Stand-in for the route editor's API (EditorFramework): a blueprint reference, and the blueprints
// installed under <install>/Assets/<Provider>/<Product>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace EditorFramework.Assets
{
	public class Asset : IComparable<Asset>, IEquatable<Asset>
	{
		private const string ID = "iBlueprintLibrary-cAbsoluteBlueprintID";
		private const string SET = "BlueprintSetID/iBlueprintLibrary-cBlueprintSetID/";
		private static readonly StringComparer Comparer = StringComparer.OrdinalIgnoreCase;

		public static readonly Asset Empty = new Asset("", "", "");

		/// <summary>The install folder, the one that holds Assets and Content; set when a route is opened.</summary>
		internal static string InstallPath { get; set; }

		public Asset(string provider, string product, string blueprintID)
		{
			Provider = provider;
			Product = product;
			BlueprintID = blueprintID;
		}

		public string Provider { get; private set; }
		public string Product { get; private set; }
		public string BlueprintID { get; private set; }

		public string Path
		{
			get { return Provider + "\\" + Product + "\\" + BlueprintID; }
		}

		/// <summary>True when the blueprint's .bin, which its .xml name stands for, is installed.</summary>
		public bool Exists
		{
			get { return File.Exists(System.IO.Path.ChangeExtension(FileName(Path), ".bin")); }
		}

		/// <summary>Reads the reference held by an element such as BlueprintID; missing parts read as empty.</summary>
		public static Asset FromXml(XmlNode node)
		{
			var id = node[ID];
			return new Asset(Text(id, SET + "Provider"), Text(id, SET + "Product"), Text(id, "BlueprintID"));
		}

		/// <summary>The inner XML of an element that holds the reference.</summary>
		public static string ToXml(Asset asset)
		{
			var d = " d:type=\"cDeltaString\"";
			return string.Format("<{0}><BlueprintSetID><iBlueprintLibrary-cBlueprintSetID><Provider{1}>{2}</Provider><Product{1}>{3}</Product></iBlueprintLibrary-cBlueprintSetID></BlueprintSetID><BlueprintID{1}>{4}</BlueprintID></{0}>",
				ID, d, Escape(asset.Provider), Escape(asset.Product), Escape(asset.BlueprintID));
		}

		/// <summary>Installed blueprints whose class, the element under cBlueprintLoader/Blueprint, is blueprintClass; any class when it is empty.</summary>
		public static IEnumerable<Asset> GetInstalled(string blueprintClass)
		{
			var root = FileName("");
			if (!Directory.Exists(root))
				yield break;
			foreach (var file in Directory.EnumerateFiles(root, "*.bin", SearchOption.AllDirectories).OrderBy(e => e, Comparer))
			{
				var parts = file.Substring(root.Length + 1).Split(System.IO.Path.DirectorySeparatorChar);
				var xml = XmlEditor.Create(file);
				var blueprint = xml == null ? null : xml["/cBlueprintLoader/Blueprint/*"];
				if (parts.Length > 2 && blueprint != null && (blueprintClass == "" || blueprint.Name == blueprintClass))
					yield return new Asset(parts[0], parts[1], System.IO.Path.ChangeExtension(string.Join("\\", parts.Skip(2)), ".xml"));
			}
		}

		private static string FileName(string path)
		{
			return System.IO.Path.Combine(InstallPath ?? "", "Assets", path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
		}

		private static string Text(XmlNode node, string xpath)
		{
			var text = node == null ? null : node.SelectSingleNode(xpath);
			return text == null ? "" : text.InnerText;
		}

		private static string Escape(string text)
		{
			return System.Security.SecurityElement.Escape(text);
		}

		public int CompareTo(Asset other)
		{
			return other == null ? 1 : Comparer.Compare(Path, other.Path);
		}

		public bool Equals(Asset other)
		{
			return CompareTo(other) == 0;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Asset);
		}

		public override int GetHashCode()
		{
			return Comparer.GetHashCode(Path);
		}

		public static bool operator ==(Asset a, Asset b)
		{
			return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
		}

		public static bool operator !=(Asset a, Asset b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return Path;
		}
	}
}

// A stand-in for the host CMS's API: its documents and media, held in memory and read from the
// data file that the host hands to NodeStore.Load. Only the members the data types call.
using System;
using System.Linq;
using System.Xml.Linq;

namespace umbraco
{
    public static class helper
    {
        public static bool IsNumeric(string Text)
        {
            int Number;
            return int.TryParse(Text, out Number);
        }
    }
}

namespace umbraco.BusinessLogic
{
    /// <summary>
    /// The data file holds &lt;content&gt; and &lt;media&gt;, each with nested
    /// &lt;node id="" name="" alias="" icon=""&gt; elements. The section itself is id -1, the top.
    /// </summary>
    public static class NodeStore
    {
        internal static XElement Content, Media;

        public static void Load(string Path)
        {
            XElement Root = XDocument.Load(Path).Root;
            Content = Root.Element("content");
            Media = Root.Element("media");
        }

        internal static XElement Find(XElement Section, int Id)
        {
            if (Id == -1)
                return Section;
            XElement Node = Section.Descendants("node").FirstOrDefault(n => (int)n.Attribute("id") == Id);
            if (Node == null)
                throw new ArgumentException("No node with id " + Id);
            return Node;
        }
    }
}

namespace umbraco.cms.businesslogic
{
    public class ContentType
    {
        internal ContentType(string Alias, string IconUrl)
        {
            this.Alias = Alias;
            this.IconUrl = IconUrl;
        }

        public string Alias { get; private set; }
        public string IconUrl { get; private set; }
    }

    /// <summary>What documents and media share: one node of the data file.</summary>
    public abstract class StoredNode
    {
        protected readonly XElement Element;

        protected StoredNode(XElement Element)
        {
            this.Element = Element;
        }

        public int Id {
            get { return Element.Name == "node" ? (int)Element.Attribute("id") : -1; }
        }

        public string Text {
            get { return (string)Element.Attribute("name") ?? string.Empty; }
        }

        public int ChildCount {
            get { return Element.Elements("node").Count(); }
        }

        public ContentType ContentType {
            get { return new ContentType((string)Element.Attribute("alias") ?? string.Empty, (string)Element.Attribute("icon") ?? string.Empty); }
        }
    }
}

namespace umbraco.cms.businesslogic.web
{
    public class Document : StoredNode
    {
        public Document(int Id) : this(BusinessLogic.NodeStore.Find(BusinessLogic.NodeStore.Content, Id)) { }

        private Document(XElement Element) : base(Element) { }

        /// <summary>Root documents have parent -1; the top has 0.</summary>
        public int ParentId {
            get { return Id == -1 ? 0 : Element.Parent.Name == "node" ? (int)Element.Parent.Attribute("id") : -1; }
        }

        public Document[] Children {
            get { return Element.Elements("node").Select(e => new Document(e)).ToArray(); }
        }

        public static Document[] GetRootDocuments()
        {
            return new Document(-1).Children;
        }
    }
}

namespace umbraco.cms.businesslogic.media
{
    public class Media : StoredNode
    {
        public Media(int Id) : this(BusinessLogic.NodeStore.Find(BusinessLogic.NodeStore.Media, Id)) { }

        private Media(XElement Element) : base(Element) { }

        public Media[] Children {
            get { return Element.Elements("node").Select(e => new Media(e)).ToArray(); }
        }

        public static Media[] GetRootMedias()
        {
            return new Media(-1).Children;
        }
    }
}

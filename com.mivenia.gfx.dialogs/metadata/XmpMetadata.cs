/*
 * Reads selected XMP properties from a parsed XmlDocument into three read-only groups, all filled
 * once by the constructor. Every property goes through the shared Read helper with its schema
 * namespace and local name, so each is found the same way: as an element anywhere in the document,
 * or else as an attribute of an RDF Description element. A property found in neither form is null,
 * and a list property is flattened into one string. Nothing is read again after construction, so
 * later changes to the document are not seen.
 */
using System.Linq;
using System.Xml;

namespace com.mivenia.gfx.xmp
{
    /// <summary>
    /// The Dublin Core, Photoshop and EXIF properties of an XMP packet; values of a list are joined
    /// with ';'.
    /// </summary>
    public class XmpMetadata
    {
        public XmpMetadata(XmlDocument document)
        {
            // Each group's constructor reads all of its own properties, so every lookup in the
            // document happens here.
            XmpDcMetadata = new Dc(document);
            XmpPhotoshopMetadata = new Photoshop(document);
            XmpExifMetadata = new Exif(document);
        }

        public Dc XmpDcMetadata { get; private set; }
        public Photoshop XmpPhotoshopMetadata { get; private set; }
        public Exif XmpExifMetadata { get; private set; }

        private static string Read(XmlDocument document, string ns, string name)
        {
            // Takes the first element with that name and namespace at any depth, so a second
            // occurrence of the same property is ignored.
            XmlNode node = document.GetElementsByTagName(name, ns).Cast<XmlNode>().FirstOrDefault();
            if (node == null)
            {
                // Fallback for the compact form, where a simple property is written as an
                // attribute on rdf:Description; the first such element that carries it wins, and
                // null comes back when neither form exists.
                XmlAttribute attribute = document.GetElementsByTagName("Description", "http://www.w3.org/1999/02/22-rdf-syntax-ns#")
                    .Cast<XmlElement>().Select(d => d.GetAttributeNode(name, ns)).FirstOrDefault(a => a != null);
                return attribute == null ? null : attribute.Value;
            }
            // Collects rdf:li items at any depth below the property, as found in Bag, Seq and Alt
            // containers.
            var items = ((XmlElement)node).GetElementsByTagName("li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#").Cast<XmlNode>().ToList();
            // Example: a subject with the items "Berg" and "See" gives "Berg;See", and a title
            // with a single item gives just that text; a property without items returns its whole
            // InnerText.
            return items.Any() ? string.Join(";", items.Select(i => i.InnerText)) : node.InnerText;
        }

        public class Dc
        {
            private const string Ns = "http://purl.org/dc/elements/1.1/";

            internal Dc(XmlDocument d)
            {
                Description = Read(d, Ns, "description");
                Title = Read(d, Ns, "title");
                Creator = Read(d, Ns, "creator");
                Publisher = Read(d, Ns, "publisher");
                Subject = Read(d, Ns, "subject");
                Rights = Read(d, Ns, "rights");
            }

            public string Description { get; private set; }
            public string Title { get; private set; }
            public string Creator { get; private set; }
            public string Publisher { get; private set; }
            public string Subject { get; private set; }
            public string Rights { get; private set; }
        }

        public class Photoshop
        {
            private const string Ns = "http://ns.adobe.com/photoshop/1.0/";

            internal Photoshop(XmlDocument d)
            {
                Headline = Read(d, Ns, "Headline");
                Instructions = Read(d, Ns, "Instructions");
                Category = Read(d, Ns, "Category");
                SupplementalCategories = Read(d, Ns, "SupplementalCategories");
                AuthorsPosition = Read(d, Ns, "AuthorsPosition");
                Source = Read(d, Ns, "Source");
                City = Read(d, Ns, "City");
                State = Read(d, Ns, "State");
                Country = Read(d, Ns, "Country");
                TransmissionReference = Read(d, Ns, "TransmissionReference");
                Urgency = Read(d, Ns, "Urgency");
            }

            public string Headline { get; private set; }
            public string Instructions { get; private set; }
            public string Category { get; private set; }
            public string SupplementalCategories { get; private set; }
            public string AuthorsPosition { get; private set; }
            public string Source { get; private set; }
            public string City { get; private set; }
            public string State { get; private set; }
            public string Country { get; private set; }
            public string TransmissionReference { get; private set; }
            public string Urgency { get; private set; }
        }

        public class Exif
        {
            internal Exif(XmlDocument d)
            {
                DateTimeOriginal = Read(d, "http://ns.adobe.com/exif/1.0/", "DateTimeOriginal");
            }

            public string DateTimeOriginal { get; private set; }
        }
    }
}

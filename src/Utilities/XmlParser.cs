/*
 * Converts XML to JSON by expanding each CDATA section into real elements, serializing the result
 * with Newtonsoft, then parsing it through the base class. Malformed XML already throws in the
 * constructor.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Xml.Linq;


namespace ScribeAssistEntitlementManagement.Utilities
{
    public class XmlParser : JsonParser
    {
        public string Xml { get; protected set; }
        private XDocument _xDocument;

        public XmlParser(string xml)
        {
            this.Xml = xml;
            this._xDocument = XDocument.Parse(this.Xml);
        }

        public override object Parse()
        {
            XDocument xDoc = XDocument.Parse(this.Xml);
            // ToList snapshots the CDATA nodes before the tree changes; for example,
            // <a><![CDATA[<b>1</b>]]></a> becomes {"a":{"b":"1"}}. CDATA text that is not XML
            // throws.
            foreach (var cData in xDoc.DescendantNodes().OfType<XCData>().ToList())
            {
                if (cData.Parent != null)
                {
                    var innerXml = XDocument.Parse(cData.Value.Trim());
                    cData.Parent.Add(innerXml.Root);
                    cData.Remove();
                }

            }
            this.Json = JsonConvert.SerializeXNode(xDoc);
            return base.Parse();
        }
    }
}

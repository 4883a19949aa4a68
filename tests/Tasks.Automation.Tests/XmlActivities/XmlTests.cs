using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using Tasks.Automation.Xml;
using Xunit;

namespace Tasks.Automation.Tests.XmlActivities
{
    public class Order
    {
        /// <summary>
        /// Converting XML to JSON names attributes with an "@" prefix, so this maps the id
        /// attribute.
        /// </summary>
        [JsonProperty("@id")]
        public int Id { get; set; }
        public string Customer { get; set; }
        public List<string> Item { get; set; }
    }

    public class OrderDocument
    {
        public Order Order { get; set; }
    }

    public class XmlTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test has its own folder, deleted with its
        /// contents in Dispose.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "xml-" + Guid.NewGuid());

        public XmlTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ReadStripConvertToJsonAndBack()
        {
            string path = Path.Combine(folder, "order.xml");
            File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<p:Order xmlns:p=\"urn:orders\" xmlns=\"urn:default\" p:id=\"7\">"
                + "<p:Customer>Ann</p:Customer><Item>Pen</Item><Item>Ink</Item></p:Order>");

            var read = WorkflowRunner.Run(new ReadXml(), new Dictionary<string, object> { ["FilePath"] = path });
            var stripped = WorkflowRunner.Run(new StripNamespace(), new Dictionary<string, object> { ["XmlDoc"] = read["OutXmlDocument"] });
            var plain = (XmlDocument)stripped["OutXmlDocument"];
            // Stripping drops the prefixes, the xmlns declarations and the XML declaration,
            // leaving bare names.
            Assert.Equal("<Order id=\"7\"><Customer>Ann</Customer><Item>Pen</Item><Item>Ink</Item></Order>", plain.OuterXml);

            var json = (string)WorkflowRunner.Run(new XmlToJson(), new Dictionary<string, object> { ["XmlDocument"] = plain })["Json"];
            // Repeated Item elements become an array, and the attribute becomes "@id" with the
            // string "7".
            Assert.Equal("{\"Order\":{\"@id\":\"7\",\"Customer\":\"Ann\",\"Item\":[\"Pen\",\"Ink\"]}}", json);

            var document = (OrderDocument)WorkflowRunner.Run(new JsonToObject<OrderDocument>(), new Dictionary<string, object> { ["Json"] = json })["Object"];
            // The JSON string "7" is converted to the int property.
            Assert.Equal(7, document.Order.Id);
            Assert.Equal("Ann", document.Order.Customer);
            Assert.Equal(new[] { "Pen", "Ink" }, document.Order.Item);

            var xml = (XmlDocument)WorkflowRunner.Run(new JsonToXml(), new Dictionary<string, object> { ["Json"] = json })["OutXmlDocument"];
            // Converting the JSON back must reproduce the stripped XML exactly.
            Assert.Equal(plain.OuterXml, xml.OuterXml);
        }

        [Fact]
        public void ReadXmlOfAMissingFileFails()
        {
            // Assert.Throws requires exactly Exception, not a subclass such as
            // FileNotFoundException, and the message must match verbatim.
            var error = Assert.Throws<Exception>(() => WorkflowRunner.Run(new ReadXml(), new Dictionary<string, object> { ["FilePath"] = Path.Combine(folder, "none.xml") }));
            Assert.Equal("File doesn't exists", error.Message);
        }

        [Fact]
        public void JsonArrayToXmlUnderARootElement()
        {
            var xml = (XmlDocument)WorkflowRunner.Run(new JsonToXml(), new Dictionary<string, object>
            {
                ["Json"] = "{\"Item\":[\"Pen\"]}", ["RootElementName"] = "Items", ["WriteArrayAttribute"] = true
            })["OutXmlDocument"];
            // WriteArrayAttribute marks the single Item as an array, so converting back yields an
            // array, not a lone string.
            Assert.Equal("<Items><Item json:Array=\"true\" xmlns:json=\"http://james.newtonking.com/projects/json\">Pen</Item></Items>", xml.OuterXml);
        }

        [Fact]
        public void ObjectToJsonAndBack()
        {
            var order = new Order { Id = 3, Customer = "Bo", Item = new List<string> { "Cup" } };
            var json = (string)WorkflowRunner.Run(new ObjectToJson<Order>(), new Dictionary<string, object> { ["Object"] = order })["Json"];
            // The output is indented by two spaces with the platform newline.
            Assert.Contains(Environment.NewLine + "  \"Customer\": \"Bo\"", json);

            var back = (Order)WorkflowRunner.Run(new JsonToObject<Order>(), new Dictionary<string, object> { ["Json"] = json })["Object"];
            Assert.Equal(3, back.Id);
            Assert.Equal(new[] { "Cup" }, back.Item);
        }

        [Fact]
        public void SerializeXmlObjectThenDeserializeFromFileAndFromString()
        {
            string path = Path.Combine(folder, "order-object.xml");
            var order = new Order { Id = 5, Customer = "Cy", Item = new List<string> { "Pen", "Ink" } };
            WorkflowRunner.Run(new SerializeXmlObject<Order>(), new Dictionary<string, object> { ["XmlFilePath"] = path, ["ObjectToSerialize"] = order });

            Order fromFile;
            //another program has the file open for reading
            using (File.OpenRead(path))
            {
                // The file is already open for reading, so the activity must open it without
                // asking for write access.
                fromFile = (Order)WorkflowRunner.Run(new DeserializeXmlObject<Order>(), new Dictionary<string, object> { ["XmlFilePath"] = path })["OutputObject"];
            }
            var fromString = (Order)WorkflowRunner.Run(new DeserializeXmlObject<Order>(), new Dictionary<string, object> { ["Xml"] = File.ReadAllText(path) })["OutputObject"];
            foreach (var copy in new[] { fromFile, fromString })
            {
                Assert.Equal(5, copy.Id);
                Assert.Equal("Cy", copy.Customer);
                Assert.Equal(new[] { "Pen", "Ink" }, copy.Item);
            }
        }
    }
}

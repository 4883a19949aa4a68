using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tasks.Automation.Hubspot;
using Tasks.Automation.Tests.SOAPClient;
using Xunit;

namespace Tasks.Automation.Tests.Hubspot
{
    public class HubspotTests
    {
        private static IDictionary<string, object> PostForm(int portal, string form)
        {
            return WorkflowRunner.Run(new HubspotPostFormData(), new Dictionary<string, object>
            {
                { "PortalID", portal }, { "FormID", form },
                { "FormKeyValue", new Dictionary<string, string> { { "email", "ann.lee@example.com" }, { "firstname", "Ann" }, { "message", "Call me & soon" } } },
                { "HubSpotUTK", "60c2ccdfe4892f0fa0593940b12c11aa" }, { "IPAddress", "192.0.2.10" }, { "PageTitle", "Contact us" },
                { "PageURL", "https://www.example.com/contact" }
            });
        }

        [Fact]
        public void FormPostReachesHubspotAndItsAnswerIsReported()
        {
            // The loopback server knows only the portal and form named in its arguments and
            // refuses any other form.
            using (var hubspot = new LoopbackHttp("--form 62515/8a2b7a3e-d1f0-4c59-b5a4-6c2b3c5c2f00"))
            {
                // HubSpotFormsURL decides where the activity posts, here the loopback server.
                LoopbackHttp.SetAppSetting("HubSpotFormsURL", hubspot.Url);

                var posted = PostForm(62515, "8a2b7a3e-d1f0-4c59-b5a4-6c2b3c5c2f00");
                Assert.True((bool)posted["IsSuccessful"]);
                // Single() fails unless exactly one form post was recorded.
                var received = (JObject)JArray.Parse(hubspot.Get("/recorded/forms")).Single();
                // The & inside a value arrives intact, so the fields are encoded when posted.
                Assert.Equal("Call me & soon", (string)received["fields"]["message"]);
                Assert.Equal("ann.lee@example.com", (string)received["fields"]["email"]);
                // PageTitle travels as context.pageName.
                Assert.Equal("Contact us", (string)received["context"]["pageName"]);

                var refused = PostForm(62515, "no-such-form");
                Assert.False((bool)refused["IsSuccessful"]);
                // A refused post reports IsSuccessful false, and the server's answer appears in
                // Message.
                Assert.Contains("does not exist", (string)refused["Message"]);
            }
        }
    }
}

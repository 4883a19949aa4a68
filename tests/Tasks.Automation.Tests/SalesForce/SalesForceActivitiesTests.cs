using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Salesforce.Force;
using Tasks.Automation.SalesForce;
using Xunit;

namespace Tasks.Automation.Tests.SalesForce
{
    /// <summary>
    /// Used to check LoadFromDataReader with a nullable DateTime and an enum.
    /// </summary>
    public class SFContract : SFBase
    {
        public DateTime? EndDate { get; set; }

        public DayOfWeek BillingDay { get; set; }
    }

    public class SalesForceActivitiesTests
    {
        private readonly ForceClient client;

        public SalesForceActivitiesTests()
        {
            // every test signs in to a new org of the in-memory Salesforce
            client = (ForceClient)WorkflowRunner.Run(new OpenSession(), new Dictionary<string, object>
            {
                ["ConsumerKey"] = "consumer-key", ["ConsumerSecret"] = "consumer-secret", ["Username"] = "ann@example.com", ["Password"] = "secret",
                ["SecurityToken"] = "token", ["SFAPIUrl"] = $"https://{Guid.NewGuid():N}.my.salesforce.com/services/oauth2/token"
            })["ForceClient"];
        }

        /// <summary>
        /// Every activity gets the session's client plus one named input.
        /// </summary>
        private IDictionary<string, object> Run(System.Activities.Activity activity, string name, object value)
        {
            return WorkflowRunner.Run(activity, new Dictionary<string, object> { ["Client"] = client, [name] = value });
        }

        [Fact]
        public void LeadsInsertedQueriedAcrossBatchesUpdatedAndDeleted()
        {
            // 201 inserts, each returning its id in insert order.
            List<string> ids = Enumerable.Range(1, 201).Select(i => (string)Run(new Insert<SFLead>(), "RecordToInsert",
                new SFLead { NameLastName = "Lead " + i, Company = "Acme", LocalRecordIdentifier = "row " + i })["InsertedID"]).ToList();

            var leads = (List<SFLead>)Run(new Query<SFLead>(), "SelectQuery", "SELECT Id, NameLastName FROM Lead")["Records"];
            Assert.Equal(ids, leads.Select(l => l.Id));
            // The query selected only Id and NameLastName, so Company reads back null although it
            // was set.
            Assert.Equal(("Lead 201", null), (leads[200].NameLastName, leads[200].Company));

            var lead = (SFLead)Run(new QueryById<SFLead>(), "Record", new SFLead { Id = ids[1] })["Record"];
            // LocalRecordIdentifier is not sent with the record, so it reads back null.
            Assert.Equal(("Lead 2", "Acme", null), (lead.NameLastName, lead.Company, lead.LocalRecordIdentifier));
            lead.Company = "Globex";
            // Update also returns the record's id under InsertedID, and takes the record as
            // RecordToInsert.
            Assert.Equal(ids[1], Run(new Update<SFLead>(), "RecordToInsert", lead)["InsertedID"]);
            Assert.Equal("Globex", ((SFLead)Run(new QueryById<SFLead>(), "Record", new SFLead { Id = ids[1] })["Record"]).Company);

            Assert.True((bool)Run(new DeleteById<SFLead>(), "Record", lead)["IsDeleted"]);
            leads = (List<SFLead>)Run(new Query<SFLead>(), "SelectQuery", $"SELECT Id FROM Lead WHERE Id = '{ids[1]}'")["Records"];
            Assert.Empty(leads);
        }

        [Fact]
        public void RecordLoadsNullableAndEnumColumns()
        {
            var table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("EndDate", typeof(DateTime));
            // BillingDay is an untyped string column; "Friday" must be parsed to DayOfWeek.Friday
            // by name.
            table.Columns.Add("BillingDay");
            table.Rows.Add("800a", new DateTime(2024, 5, 31), "Friday");
            var contract = new SFContract();
            using (var reader = table.CreateDataReader())
            {
                // Read must move to the first row before loading.
                reader.Read();
                contract.LoadFromDataReader(reader);
            }
            Assert.Equal(("800a", new DateTime(2024, 5, 31), DayOfWeek.Friday), (contract.Id, contract.EndDate, contract.BillingDay));
        }
    }
}

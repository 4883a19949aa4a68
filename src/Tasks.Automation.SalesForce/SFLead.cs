namespace Tasks.Automation.SalesForce
{
    using System;
    using System.Data;
    using Tasks.Automation.Common;

    /// <summary>
    /// A class that holds the objects that represents a Salesforce lead object
    /// </summary>
    public class SFLead : SFBase, IDataReaderLoadable, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce lead Address attribute
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead AnnualRevenue attribute
        /// </summary>
        public int AnnualRevenue { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Campaign attribute
        /// </summary>
        public string Campaign { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead CleanStatus attribute
        /// </summary>
        public string CleanStatus { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Company attribute
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead CompanyDunsNumber attribute
        /// </summary>
        public string CompanyDunsNumber { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead CreatedBy attribute
        /// </summary>
        public SFUser CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead DandbCompany attribute
        /// </summary>
        public string DandbCompany { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Jigsaw attribute
        /// </summary>
        public string Jigsaw { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Description attribute
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead DoNotCall attribute
        /// </summary>
        public bool DoNotCall { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Email attribute
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead HasOptedOutOfEmail attribute
        /// </summary>
        public bool HasOptedOutOfEmail { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Fax attribute
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead HasOptedOutOfFax attribute
        /// </summary>
        public bool HasOptedOutOfFax { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Industry attribute
        /// </summary>
        public string Industry { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead LastModifiedBy attribute
        /// </summary>
        public SFUser LastModifiedBy { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead LastTransferDate attribute
        /// </summary>
        public DateTime LastTransferDate { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Owner attribute
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead LeadSource attribute
        /// </summary>
        public string LeadSource { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Status attribute
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead MobilePhone attribute
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead NameSalutation attribute
        /// </summary>
        public string NameSalutation { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead NameFirstName attribute
        /// </summary>
        public string NameFirstName { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead NameLastName attribute
        /// </summary>
        public string NameLastName { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead NumberOfEmployees attribute
        /// </summary>
        public int NumberOfEmployees { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Phone attribute
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Rating attribute
        /// </summary>
        public string Rating { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Title attribute
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Salesforce lead Website attribute
        /// </summary>
        public string Website { get; set; }

        /// <summary>
        /// Loads the Salesforce lead instance from a given IDataReader
        /// </summary>
        /// <param name="dataReader">
        /// The IDataReader instance to load the SFLead instance from.
        /// </param>
        public override void LoadFromDataReader(IDataReader dataReader)
        {
            // This adds no reading of its own, so a lead gets whatever values the base
            // implementation loads. AnnualRevenue, NumberOfEmployees, DoNotCall,
            // HasOptedOutOfEmail, HasOptedOutOfFax and LastTransferDate are value types. Any of
            // them left unset still holds 0, false or DateTime.MinValue, never null, so an unset
            // value cannot be told apart from a real zero or false.
            base.LoadFromDataReader(dataReader);
        }

        /// <summary>
        /// Gets the SalesForce generic object type name
        /// </summary>
        /// <returns>
        /// The SalesForce generic object type name
        /// </returns>
        public string GetSFObjectName()
        {
            // Insert, DeleteById and QueryById pass this name to the client as the object type for
            // the request. Changing it sends every lead operation to a different object type. It
            // must stay a constant so that all instances target the same type.
            return "Lead";
        }
    }
}

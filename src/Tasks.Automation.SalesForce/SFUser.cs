namespace Tasks.Automation.SalesForce
{
    using System.Data;
    using Tasks.Automation.Common;

    /// <summary>
    /// A class that represents a Salesforce user type
    /// </summary>
    public class SFUser : SFBase, IDataReaderLoadable, ISFObject
    {
        /// <summary>
        /// Gets or sets Salesforce user AboutMe attribute
        /// </summary>
        public string AboutMe { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user IsActive attribute
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Address attribute
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user ReceivesAdminInfoEmails attribute
        /// </summary>
        public bool ReceivesAdminInfoEmails { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Alias attribute
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user ForecastEnabled attribute
        /// </summary>
        public bool ForecastEnabled { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user CallCenter attribute
        /// </summary>
        public string CallCenter { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user MobilePhone attribute
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user DigestFrequency attribute
        /// </summary>
        public string DigestFrequency { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user CompanyName attribute
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user JigsawImportLimitOverride attribute
        /// </summary>
        public int JigsawImportLimitOverride { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user DefaultGroupNotificationFrequency attribute
        /// </summary>
        public string DefaultGroupNotificationFrequency { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user DelegatedApprover attribute
        /// </summary>
        public string DelegatedApprover { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Department attribute
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Division attribute
        /// </summary>
        public string Division { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Email attribute
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user EmailEncodingKey attribute
        /// </summary>
        public string EmailEncodingKey { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user SenderEmail attribute
        /// </summary>
        public string SenderEmail { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user SenderName attribute
        /// </summary>
        public string SenderName { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Signature attribute
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user EmployeeNumber attribute
        /// </summary>
        public string EmployeeNumber { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user EndDay attribute
        /// </summary>
        public string EndDay { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Extension attribute
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Fax attribute
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user LoginLimit attribute
        /// </summary>
        public int LoginLimit { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Workspace attribute
        /// </summary>
        public string Workspace { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user ReceivesInfoEmails attribute
        /// </summary>
        public bool ReceivesInfoEmails { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user UserSubtype attribute
        /// </summary>
        public string UserSubtype { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user IsSystemControlled attribute
        /// </summary>
        public bool IsSystemControlled { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user LanguageLocaleKey attribute
        /// </summary>
        public string LanguageLocaleKey { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user LocaleSidKey attribute
        /// </summary>
        public string LocaleSidKey { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Manager attribute
        /// </summary>
        public string Manager { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Name attribute
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user CommunityNickname attribute
        /// </summary>
        public string CommunityNickname { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Phone attribute
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Profile attribute
        /// </summary>
        public string Profile { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user UserRole attribute
        /// </summary>
        public string UserRole { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user FederationIdentifier attribute
        /// </summary>
        public string FederationIdentifier { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user StartDay attribute
        /// </summary>
        public string StartDay { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user StayInTouchNote attribute
        /// </summary>
        public string StayInTouchNote { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user StayInTouchSignature attribute
        /// </summary>
        public string StayInTouchSignature { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user StayInTouchSubject attribute
        /// </summary>
        public string StayInTouchSubject { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user TimeZoneSidKey attribute
        /// </summary>
        public string TimeZoneSidKey { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Title attribute
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Salesforce user Username attribute
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Creates the  Salesforce User instance from a given IDataReader
        /// </summary>
        /// <param name="dataReader">
        /// The IDataReader instance to create the SFUser instance from.
        /// </param>
        public override void LoadFromDataReader(IDataReader dataReader)
        {
            // This reads nothing beyond the base implementation, so user fields are filled only as
            // far as that implementation does. IsActive, ReceivesAdminInfoEmails, ForecastEnabled,
            // ReceivesInfoEmails, IsSystemControlled, JigsawImportLimitOverride and LoginLimit are
            // value types. Any of them left unset reads as false or 0 rather than null, which
            // cannot be told apart from a real false or zero. SFLead exposes CreatedBy and
            // LastModifiedBy as SFUser instances, so they share this loading behaviour.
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
            // Insert, DeleteById and QueryById use this name as the object type of every user
            // request. Changing it sends those calls to another object type. It also differs from
            // SFLead's "Lead", which is what keeps the two record types apart when the generic
            // tasks build their requests.
            return "User";
        }
    }
}

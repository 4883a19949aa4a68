namespace Tasks.Automation.SalesForce
{
    /// <summary>
    /// An interface defintion for Salesforce database objects.
    /// </summary>
    public interface ISFObject
    {
        /// <summary>
        /// Gets the name associated with the object
        /// </summary>
        /// <returns>
        /// The name associated with the object
        /// </returns>
        string GetSFObjectName();
    }
}

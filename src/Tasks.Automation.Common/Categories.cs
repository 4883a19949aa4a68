using System;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Flags: every member is a distinct power of two, so members can be combined with bitwise OR.
    /// A new member must take the next unused power, 16384.
    /// </summary>
    [Flags]
    public enum Categories
    {
        Common = 1,
        Solr = 2,
        DocuWare = 4,
        EC2 = 8,
        CLI = 16,
        SalesForce = 32,
        ImageProcessing = 64,
        Twitter = 128,
        SentimentAnalysis = 256,
        Math = 512,
        Appium = 1024,
        S3 = 2048,
        ActiveDirectory = 4096,
        ServiceVirtualization = 8192
    }
}

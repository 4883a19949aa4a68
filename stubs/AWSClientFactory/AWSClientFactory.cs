// Stands in for Amazon.AWSClientFactory of the monolithic AWSSDK 1.x/2.x, which AWSSDK 3 removed:
// it creates the clients of the served AWSSDK.S3 / AWSSDK.EC2 packages.
using Amazon.EC2;
using Amazon.S3;

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static IAmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey, AmazonS3Config config)
        {
            // path-style addressing, so that a ServiceURL naming a host (not a bucket endpoint) works
            config.ForcePathStyle = true;
            return new AmazonS3Client(awsAccessKey, awsSecretAccessKey, config);
        }

        public static IAmazonEC2 CreateAmazonEC2Client(string awsAccessKey, string awsSecretAccessKey, AmazonEC2Config config)
        {
            return new AmazonEC2Client(awsAccessKey, awsSecretAccessKey, config);
        }
    }
}

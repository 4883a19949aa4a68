using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Tasks.Automation.AWS;
using Xunit;

namespace Tasks.Automation.Tests.AWS
{
    /// <summary>
    /// All tests of this class share one moto server through IClassFixture, so buckets and
    /// instances made by one test stay visible to the others.
    /// </summary>
    public class AWSTests : IClassFixture<MotoServer>
    {
        private readonly MotoServer moto;

        public AWSTests(MotoServer moto)
        {
            this.moto = moto;
        }

        private IAmazonS3 S3(string serviceUrl)
        {
            return (IAmazonS3)WorkflowRunner.Run(new S3InitializeClient(), new Dictionary<string, object>
            {
                { "AWSAccessKey", "test" }, { "AWSSecretAccessKey", "test" }, { "ServiceURL", serviceUrl }
            })["OutIAmazonS3Client"];
        }

        private IAmazonEC2 EC2()
        {
            return (IAmazonEC2)WorkflowRunner.Run(new EC2InitializeClient(), new Dictionary<string, object>
            {
                { "AWSAccessKey", "test" }, { "AWSSecretAccessKey", "test" }, { "ServiceURL", moto.ServiceURL }
            })["OutIAmazonEC2Client"];
        }

        /// <summary>
        /// After the client, inputs are read as name, value pairs. A later pair with the same name
        /// overrides an earlier one.
        /// </summary>
        private static IDictionary<string, object> Run(System.Activities.Activity activity, object client, string clientName, params object[] inputs)
        {
            var values = new Dictionary<string, object> { { clientName, client } };
            for (int i = 0; i < inputs.Length; i += 2)
            {
                values[(string)inputs[i]] = inputs[i + 1];
            }
            return WorkflowRunner.Run(activity, values);
        }

        private static List<string> BucketNames(IAmazonS3 s3)
        {
            var response = (ListBucketsResponse)Run(new S3ListBuckets(), s3, "S3Client")["OutListBucketsResponse"];
            return response.Buckets.Select(b => b.BucketName).ToList();
        }

        [Fact]
        public void S3CreatesListsAndDeletesBuckets()
        {
            var s3 = S3(moto.ServiceURL);
            // Two buckets are made so that deleting one can be shown to leave the other.
            Run(new S3PutBucket(), s3, "S3Client", "BucketName", "jobs-alpha");
            Run(new S3PutBucket(), s3, "S3Client", "BucketName", "jobs-beta");
            Assert.Contains("jobs-alpha", BucketNames(s3));

            Run(new S3DeleteBucket(), s3, "S3Client", "BucketName", "jobs-alpha");

            var names = BucketNames(s3);
            Assert.DoesNotContain("jobs-alpha", names);
            Assert.Contains("jobs-beta", names);
        }

        [Fact]
        public void S3PutsListsAndDeletesObjects()
        {
            // a host name, not only an IP address, must work as ServiceURL (path-style addressing)
            var s3 = S3("http://localhost:" + moto.Port);
            Run(new S3PutBucket(), s3, "S3Client", "BucketName", "objects");
            // A random folder keeps parallel runs apart. Each file holds its own name as content.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            foreach (var name in new[] { "log-1.txt", "log-2.txt", "log-3.txt", "readme.txt" })
            {
                File.WriteAllText(Path.Combine(dir, name), name);
                Run(new S3PutObject(), s3, "S3Client", "BucketName", "objects", "FilePath", Path.Combine(dir, name));
            }

            // The "log-" prefix leaves out readme.txt. Keys come back in key order, so MaxKeys 2
            // gives log-1 and log-2 and marks the page as truncated.
            var page = (ListObjectsResponse)Run(new S3ListBucketObjects(), s3, "S3Client",
                "BucketName", "objects", "PrefixFilter", "log-", "MaxKeys", 2)["OutListObjectsResponse"];
            Assert.Equal(new[] { "log-1.txt", "log-2.txt" }, page.S3Objects.Select(o => o.Key));
            Assert.True(page.IsTruncated);
            // Listing resumes after the Marker key, so only log-3.txt is left of the prefix.
            var rest = (ListObjectsResponse)Run(new S3ListBucketObjects(), s3, "S3Client",
                "BucketName", "objects", "PrefixFilter", "log-", "Marker", "log-2.txt")["OutListObjectsResponse"];
            Assert.Equal(new[] { "log-3.txt" }, rest.S3Objects.Select(o => o.Key));

            Run(new S3DeleteObject(), s3, "S3Client", "BucketName", "objects", "Key", "readme.txt");
            // readme.txt is already gone, so removing log-1 and log-3 leaves only log-2.txt.
            var deleted = (DeleteObjectsResponse)Run(new S3DeleteObjects(), s3, "S3Client",
                "BucketName", "objects", "KeysCommaSeparated", "log-1.txt,log-3.txt")["OutDeleteObjectsResponse"];
            Assert.Equal(2, deleted.DeletedObjects.Count);

            var left = (ListObjectsResponse)Run(new S3ListBucketObjects(), s3, "S3Client", "BucketName", "objects")["OutListObjectsResponse"];
            Assert.Equal(new[] { "log-2.txt" }, left.S3Objects.Select(o => o.Key));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Maps each instance id to its state name, such as "running" or "stopped".
        /// </summary>
        private static Dictionary<string, string> States(IAmazonEC2 ec2, string ids)
        {
            var response = (DescribeInstancesResponse)Run(new EC2DescribeInstances(), ec2, "EC2Client",
                "InstanceIdsCommaSeparated", ids)["OutDescribeInstancesResponse"];
            return response.Reservations.SelectMany(r => r.Instances).ToDictionary(i => i.InstanceId, i => i.State.Name.Value);
        }

        [Fact]
        public void EC2RunsStopsStartsAndRebootsInstances()
        {
            var ec2 = EC2();
            // MinCount equal to MaxCount asks for exactly three instances.
            var request = new RunInstancesRequest { ImageId = "ami-12c6146b", InstanceType = InstanceType.T2Micro, MinCount = 3, MaxCount = 3 };
            var run = (RunInstancesResponse)Run(new EC2RunInstances(), ec2, "EC2Client",
                "RunInstancesRequest", request, "InstanceIdsCommaSeparated", "")["OutRunInstancesResponse"];
            var ids = run.Reservation.Instances.Select(i => i.InstanceId).ToList();
            Assert.Equal(3, ids.Count);
            // Only the first two are stopped and started. The third stays running, which shows the
            // activities touch only the ids they are given.
            string two = ids[0] + "," + ids[1];

            Assert.All(States(ec2, string.Join(",", ids)).Values, state => Assert.Equal("running", state));

            var stop = (StopInstancesResponse)Run(new EC2StopInstances(), ec2, "EC2Client",
                "InstanceIdsCommaSeparated", two, "Force", true)["OutStopInstancesResponse"];
            Assert.Equal(2, stop.StoppingInstances.Count);
            var states = States(ec2, string.Join(",", ids));
            // The expected states follow the order of ids, not of the dictionary.
            Assert.Equal(new[] { "stopped", "stopped", "running" }, ids.Select(id => states[id]));

            Run(new EC2StartInstances(), ec2, "EC2Client", "InstanceIdsCommaSeparated", two, "AdditionalInfo", "test");
            Assert.All(States(ec2, two).Values, state => Assert.Equal("running", state));

            var reboot = Run(new EC2RebootInstances(), ec2, "EC2Client", "InstanceIdsCommaSeparated", ids[2]);
            // A reboot answers with no instance state, so only the HTTP status is checked.
            Assert.Equal(200, (int)((RebootInstancesResponse)reboot["OutRebootInstancesResponse"]).HttpStatusCode);
        }

        [Fact]
        public void EC2AcceptsVpcPeeringConnection()
        {
            var ec2 = EC2();
            // The VPCs and the peering request are made with the SDK directly; only accepting goes
            // through an activity. The CIDR blocks do not overlap, as EC2 requires for peering.
            string vpc = ec2.CreateVpc(new CreateVpcRequest { CidrBlock = "10.1.0.0/16" }).Vpc.VpcId;
            string peer = ec2.CreateVpc(new CreateVpcRequest { CidrBlock = "10.2.0.0/16" }).Vpc.VpcId;
            string id = ec2.CreateVpcPeeringConnection(new CreateVpcPeeringConnectionRequest { VpcId = vpc, PeerVpcId = peer })
                .VpcPeeringConnection.VpcPeeringConnectionId;

            var response = (AcceptVpcPeeringConnectionResponse)Run(new EC2AcceptVpcPeeringConnection(), ec2, "EC2Client",
                "VpcPeeringConnectionId", id)["OutAcceptVpcPeeringConnectionResponse"];

            Assert.Equal("active", response.VpcPeeringConnection.Status.Code.Value);
        }
    }
}

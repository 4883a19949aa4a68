using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PrimeNumberCheck;
using Tasks.Automation.Common;
using Xunit;

namespace Tasks.Automation.Tests.Common
{
    /// <summary>
    /// Covers the combinatorics, regex, process, data reader and helper functions of
    /// Tasks.Automation.Common.
    /// </summary>
    public class CommonActivitiesTests
    {
        /// <summary>
        /// Passes InputList and Length and reads OutList; each inner list is one selection.
        /// </summary>
        private static List<List<string>> Run<TActivity>(TActivity activity, List<string> items, int length) where TActivity : System.Activities.Activity
        {
            return (List<List<string>>)WorkflowRunner.Run(activity, new Dictionary<string, object> { { "InputList", items }, { "Length", length } })["OutList"];
        }

        [Fact]
        public void ListCombinatoricsBuildEverySelection()
        {
            var items = new List<string> { "a", "b", "c", "d" };

            // 4 choose 3 = 4 selections, each in input order, listed by position.
            var combinations = Run(new Combination<string>(), items, 3);
            Assert.Equal(new[] { "abc", "abd", "acd", "bcd" }, combinations.Select(c => string.Concat(c)));

            var ordered = Run(new Permutation<string>(), items, 2);
            // Ordered pairs from 4 items: 4 × 3 = 12.
            Assert.Equal(new[] { "ab", "ac", "ad", "ba", "bc", "bd", "ca", "cb", "cd", "da", "db", "dc" }, ordered.Select(c => string.Concat(c)));

            // Every ordering of 3 items: 3! = 6.
            var permutations = Run(new GetPermutationSet<string>(), items.Take(3).ToList(), 3);
            Assert.Equal(new[] { "abc", "acb", "bac", "bca", "cab", "cba" }, permutations.Select(c => string.Concat(c)));

            // Length 0 is accepted here. The 2^3 = 8 subsets follow binary counting with a as the
            // low bit, so 3 = 0b011 gives "ab".
            var powerSet = Run(new GetPowerSet<string>(), items.Take(3).ToList(), 0);
            Assert.Equal(new[] { "", "a", "b", "ab", "c", "ac", "bc", "abc" }, powerSet.Select(c => string.Concat(c)));
        }

        [Fact]
        public void CombinatoricsRejectALengthBelowTwo()
        {
            // The check throws a plain Exception, not an ArgumentException, with this exact
            // message.
            var ex = Assert.Throws<Exception>(() => Run(new Combination<string>(), new List<string> { "a", "b" }, 1));
            Assert.Equal("Length should be greater than 1", ex.Message);
        }

        [Fact]
        public void RegexReplaceAndInvokeProcess()
        {
            var replaced = WorkflowRunner.Run(new RegexReplaceActivity(), new Dictionary<string, object>
            {
                { "Input", "order 12, order 345" }, { "RegExFindWhat", @"\d+" }, { "ReplaceWith", "#" }
            });
            Assert.Equal("order #, order #", replaced["RegExReplaceOutput"]);

            var echoed = WorkflowRunner.Run(new InvokeProcessActivity(), new Dictionary<string, object>
            {
                { "ExecutablePath", "/bin/echo" }, { "Arguments", "hello from echo" }
            });
            // echo ends its output with a newline, so StdOut comes back with the trailing newline
            // removed.
            Assert.Equal("hello from echo", echoed["StdOut"]);

            var lines = WorkflowRunner.Run(new InvokeProcessActivity(), new Dictionary<string, object>
            {
                { "ExecutablePath", "/bin/sh" }, { "Arguments", "-c \"echo one; echo two\"" }
            });
            // Inner line breaks are kept as Environment.NewLine; only the final one is dropped.
            Assert.Equal("one" + Environment.NewLine + "two", lines["StdOut"]);
        }

        [Fact]
        public void ListReaderFillsADataTable()
        {
            var reader = WorkflowRunner.Run(new IEnumerableToDataReader<int>(), new Dictionary<string, object>
            {
                { "List", new List<int> { 3, 5, 8 } }
            })["OutDataReader"];
            var table = (DataTable)WorkflowRunner.Run(new DataReaderToDataTable(), new Dictionary<string, object>
            {
                { "DataReader", reader }
            })["OutDataTable"];

            Assert.Equal(new[] { 3, 5, 8 }, table.Rows.Cast<DataRow>().Select(r => (int)r[0]));
        }

        [Fact]
        public void DictionaryAndListStringsDecodeTheirEscapes()
        {
            // Escapes are decoded after splitting. That lets "Smith&comma; John" stay one value
            // and lets "&colon;" carry a colon without acting as a separator.
            var dictionary = HelperFunctions.GetDictionary("name=Smith&comma; John,host=api&dot;example&dot;com,port=80&colon;81", ",", "=");
            Assert.Equal("Smith, John", dictionary["name"]);
            Assert.Equal("api.example.com", dictionary["host"]);
            Assert.Equal("80:81", dictionary["port"]);
            Assert.Empty(HelperFunctions.GetDictionary("", ",", "="));
            Assert.Equal("12:30", HelperFunctions.GetDictionary("start:12&colon;30", ",", ":")["start"]);

            // true drops empty entries and false keeps them; an empty raw string throws either
            // way.
            Assert.Equal(new[] { "a", "b", "c" }, HelperFunctions.GetList("a,,b,c", ",", true));
            Assert.Equal(new[] { "a", "", "b" }, HelperFunctions.GetList("a,,b", ",", false));
            Assert.Equal("Raw string is not valid", Assert.Throws<Exception>(() => HelperFunctions.GetList("", ",", true)).Message);
        }

        [Fact]
        public void VisualBasicSettingsWithoutAnAddonsLibFolderKeepTheImports()
        {
            // GetVisualBasicSettings reads Imports.txt from the current directory; each line is
            // import;assembly.
            string imports = Path.GetFullPath("Imports.txt");
            // AddonsLibDirectory is static, so it is restored in finally to keep other tests
            // unaffected.
            string addonsLib = HelperFunctions.AddonsLibDirectory;
            File.WriteAllText(imports, "System.Data;System.Data\n");
            try
            {
                // A folder that does not exist means no addon assemblies are scanned.
                HelperFunctions.AddonsLibDirectory = Path.Combine(Path.GetTempPath(), "no-addons-" + Guid.NewGuid().ToString("N"));
                var settings = HelperFunctions.GetVisualBasicSettings(Path.GetTempPath());
                Assert.Contains(settings.ImportReferences, r => r.Import == "System.Data" && r.Assembly == "System.Data");
            }
            finally
            {
                HelperFunctions.AddonsLibDirectory = addonsLib;
                File.Delete(imports);
            }
        }

        [Fact]
        public void PrimeCheckFindsTheNextPrime()
        {
            // NextPrime is strictly greater than the input: 13 gives 17, not 13.
            var prime = StandardClasses.CheckPrime(13);
            Assert.True(prime.IsPrime);
            Assert.Equal(17, prime.NextPrime);

            var composite = StandardClasses.CheckPrime(24);
            Assert.False(composite.IsPrime);
            // 25 through 28 are composite, so 24 gives 29.
            Assert.Equal(29, composite.NextPrime);
        }
    }
}

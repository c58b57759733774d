/*
 * Loads the node data file before each test and checks which documents
 * Functions.GetDocumentFromPath gives for a start id and a location string. Locations can be ids,
 * absolute name paths or relative paths with "..".
 */
using System;
using System.IO;
using System.Linq;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.web;
using Xunit;

namespace SoldaTro.Tests
{
    public class FunctionsTests
    {
        public FunctionsTests()
        {
            NodeStore.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodes.xml"));
        }

        private static string[] Names(Document[] Documents)
        {
            return Documents.Select(d => d.Text).ToArray();
        }

        [Fact]
        public void GetDocumentFromPathGivesTheRootsThatLocationNames()
        {
            Assert.Equal(new[] { "News", "About" }, Names(Functions.GetDocumentFromPath(1050, "")));
            Assert.Equal(new[] { "About" }, Names(Functions.GetDocumentFromPath(1050, "1070")));
            // The test expects name matching to ignore case and an absolute path to start from the
            // top, so start id 0 makes no difference.
            Assert.Equal(new[] { "First Story", "Second Story" }, Names(Functions.GetDocumentFromPath(0, "/home/NEWS")));
            Assert.Equal(new[] { "Team" }, Names(Functions.GetDocumentFromPath(1060, "../About")));
            // A path that names no node, or that climbs above the top, is expected to give an
            // empty array rather than throw.
            Assert.Empty(Functions.GetDocumentFromPath(1050, "/Home/Nothing"));
            Assert.Empty(Functions.GetDocumentFromPath(1050, "../.."));
        }
    }
}

/*
 * Checks that settings saved through the shared SystemSettingsHelper instance load back unchanged,
 * and that SortEidCollection moves the used EID to the front without repeating it.
 */
using ScribeAssistEntitlementManagement.Helpers;
using ScribeAssistEntitlementManagement.Models.Dtos;
using System.Collections.Generic;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class SystemSettingsHelperTests
    {
        [Fact]
        public void SavedHistoryLoadsBack()
        {
            // This writes the same stored settings that TestServer.Answering overwrites with its
            // own DEV settings, so the check relies on no other test running between Save and
            // Load.
            SystemSettingsHelper.Instance.Save(new SystemSettingsDto { Environment = "DEV", IsAuthenticatedEidList = new List<string> { "EID-2", "EID-1" } });

            var loaded = SystemSettingsHelper.Instance.Load();

            Assert.Equal("DEV", loaded.Environment);
            // The list comes back in the order it was saved, not sorted.
            Assert.Equal(new[] { "EID-2", "EID-1" }, loaded.IsAuthenticatedEidList);
        }

        [Theory]
        [InlineData("EID-3", new[] { "EID-3", "EID-1", "EID-2" })]
        [InlineData("EID-2", new[] { "EID-2", "EID-1", "EID-3" })]
        [InlineData("", new[] { "EID-1", "EID-2", "EID-3" })]
        public void TheUsedEidGoesFirstOnce(string usedEid, string[] expected)
        {
            // For EID-3 the result is EID-3, EID-1, EID-2, and the other EIDs keep their order. An
            // empty used EID leaves the list as it is.
            Assert.Equal(expected, SystemSettingsHelper.Instance.SortEidCollection(new[] { "EID-1", "EID-2", "EID-3" }, usedEid));
        }
    }
}

using System;
using System.Threading.Tasks;
using Xunit;

namespace DalneRia.Tests
{
    /// <summary>The rules sign-on rests on: the data row, permissions, the timed-out session.</summary>
    public class WebUserRulesTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public WebUserRulesTests(Harness harness) { this.harness = harness; }

        static Models.WebUser User(string row) => new Models.WebUser { State = row };

        [Fact]
        public void DataRowFieldsAreReadFromTheFirstRowOnly()
        {
            var user = User("<z:row WebUserID=' abc ' PartyID='12' CompanyName='Dalne &amp; Sons &lt;&apos;Ria&#39;&gt;'/><z:row Instructor='1'/>");
            Assert.Equal("abc", user.ID);
            Assert.Equal(12, user.PartyID);
            Assert.Equal("Dalne & Sons <'Ria'>", user.CompanyName);
            Assert.Equal("", user.CompanyShortName);
            Assert.Throws<FormatException>(() => user.Instructor);
            Assert.Equal("EOF", Assert.Throws<Exception>(() => User("").ID).Message);
        }

        [Theory]
        [InlineData(4, 0, 0, "", 10, true)]     // system user: everything
        [InlineData(6, 0, 0, "", 10, false)]    // accountant needs the permission, even for the front desk
        [InlineData(1, 0, 0, "3|10", 10, true)]
        [InlineData(3, 0, 0, "", 11, true)]     // a mechanic has the mechanic part
        [InlineData(6, 0, 0, "", 13, false)]    // curriculum: only by permission
        [InlineData(1, 1, 1, "", 8, true)]      // instructors may edit pilots where the company allows
        [InlineData(1, 1, 0, "", 8, false)]
        [InlineData(6, 0, 0, "", 1, true)]      // the front desk has the rest
        [InlineData(1, 0, 0, "2", 1, false)]
        public void CheckPermission(int partyType, int instructor, int instructorsCanEditPilots, string permissions, int permission, bool expected)
        {
            var user = User($"<z:row PartyTypeID='{partyType}' Instructor='{instructor}' InstructorsCanEditPilots='{instructorsCanEditPilots}' Permissions='{permissions}'/>");
            Assert.Equal(expected, user.CheckPermission(permission));
        }

        [Fact]
        public async Task AnUnknownSessionTimesOut()
        {
            var e = await Assert.ThrowsAsync<Exception>(() => Controllers.Company.GetHomePage(1, 11, "unknown"));
            Assert.Equal("TimedOut", e.Message);
        }
    }
}

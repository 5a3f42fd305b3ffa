/*
 * Drives the help desk setup actions page as the signed-in administrator, then checks each answer
 * in its JSON and in the database the running site writes to. Act posts name/value pairs through
 * Forms.Json, which fails the test unless the answer is a JSON object. Count reads one SQL value
 * back as a long. All tests in the class share one SiteFixture and its database, so each test uses
 * its own names (Gold, Late, Holiday) and the queries filter on them. Within a test the steps
 * build on each other and must stay in order.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>The help desk setup pages through the running site, as administrator: SLAs, schedule types, business hours.</summary>
    public class HelpdeskSetupTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Path relative to SiteFixture.BaseUrl; the posted "action" field picks what the page
        /// does.
        /// </summary>
        const string Actions = "configuration/HelpdeskSetup/HelpdeskSetupActions.aspx";
        readonly SiteFixture site;
        readonly HttpClient admin;

        public HelpdeskSetupTests(SiteFixture site)
        {
            this.site = site;
            // xUnit builds a new instance for every test, so each test gets its own administrator
            // client on the shared site.
            admin = site.Administrator();
        }

        JObject Act(params string[] fields) => Forms.Json(admin, site.BaseUrl + Actions, fields);

        /// <summary>
        /// Also used to read back a single id, since it only converts the first value to long.
        /// </summary>
        long Count(string sql, params object[] values) => Convert.ToInt64(site.Scalar(sql, values));

        [Fact]
        public void SlaIsAddedWithItsTimesWhichChangeOnlyWhileTheResponseComesBeforeTheResolution()
        {
            // Times are given as days, hours and minutes and stored as datetimes counted from
            // 1900-01-01. A response of 0 days 4 hours 30 minutes becomes 1900-01-01 04:30:00, and
            // a resolution of 1 day 2 hours becomes 1900-01-02 02:00:00.
            var added = Act("action", "addsla", "name", "Gold", "hours", "1", "enabled", "on", "days1", "0", "hours1", "4", "minutes1", "30",
                "days2", "1", "hours2", "2", "minutes2", "0", "selectedslatypes", "1", "selectedslapriorities", "3", "selectedslasources", "",
                "selectedslaclients", "", "selectedslacompanies", "", "selectedsladeps", "");
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            // The new SLA's id is the second cell of the first added row.
            string id = (string)added["AddedRows"][0][1];
            Assert.Equal("1900-01-01 04:30:00|1900-01-02 02:00:00|1|3", site.Scalar("SELECT initial || '|' || resolved || '|' || t.tickettypeid || '|' || p.priority FROM htblsla " +
                "JOIN htblslatickettypes t ON t.slaid = htblsla.slaid JOIN htblslapriorities p ON p.slaid = htblsla.slaid WHERE htblsla.slaid = @p0", id));
            Assert.Contains("Gold", admin.GetStringAsync(site.BaseUrl + "configuration/HelpdeskSetup/Default.aspx").Result);

            // 1 hour and 3 days give 1900-01-01 01:00:00 and 1900-01-04 00:00:00.
            Assert.False((bool)Act("action", "editslatimes", "id", id, "day1", "0", "hour1", "1", "minute1", "0", "day2", "3", "hour2", "0", "minute2", "0")["Error"]);
            Assert.Equal("1900-01-01 01:00:00|1900-01-04 00:00:00", site.Scalar("SELECT initial || '|' || resolved FROM htblsla WHERE slaid = @p0", id));

            // A response of 3 days, equal to the 3-day resolution, is refused: the response must
            // be strictly smaller.
            var late = Act("action", "editslatimes", "id", id, "day1", "3", "hour1", "0", "minute1", "0", "day2", "3", "hour2", "0", "minute2", "0");
            Assert.True((bool)late["Error"]);
            Assert.Equal("The initial response time needs to be smaller than the resolve time.", (string)late["Emsg"]);
            // On refusal the answer carries the times still stored, as day, hour and minute of
            // response and then of resolution. These are the 1 hour and 3 days set just before.
            Assert.Equal(new[] { "0", "1", "0", "3", "0", "0" }, late["AddedRows"][0].ToObject<string[]>());
            Assert.Equal(new DateTime(1900, 1, 4), Convert.ToDateTime(site.Scalar("SELECT resolved FROM htblsla WHERE slaid = @p0", id)));

            // Equal times of 1 day each also stop an add, so no row named Late may exist.
            Assert.True((bool)Act("action", "addsla", "name", "Late", "hours", "0", "days1", "1", "hours1", "0", "minutes1", "0", "days2", "1",
                "hours2", "0", "minutes2", "0", "selectedslatypes", "", "selectedslapriorities", "", "selectedslasources", "", "selectedslaclients", "",
                "selectedslacompanies", "", "selectedsladeps", "")["Error"]);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblsla WHERE name = 'Late'"));
        }

        [Fact]
        public void ScheduleTypeIsAddedRecolouredMadeDefaultAndDeletedWithItsEventsMoved()
        {
            // The checksum is computed over the name alone.
            Assert.False((bool)Act("action", "addscheduletype", "name", "Holiday", "color", "#ff0000", "chksm", Forms.Checksum("Holiday"))["Error"]);
            // Count here reads the new type's id.
            long id = Count("SELECT typeid FROM htblscheduletypes WHERE name = 'Holiday' AND color = '#ff0000'");

            // Names clash regardless of case, so "holiday" is refused after "Holiday".
            var twice = Act("action", "addscheduletype", "name", "holiday", "color", "#00ff00", "chksm", Forms.Checksum("holiday"));
            Assert.Equal("This name is already used.", (string)twice["Emsg"]);
            Assert.Empty(Act("action", "addscheduletype", "name", "Training", "color", "#00ff00", "chksm", "1")["AddedRows"]);
            Assert.Empty(Act("action", "addscheduletype", "name", "", "color", "#00ff00", "chksm", Forms.Checksum(""))["AddedRows"]);
            // Only Holiday is stored: neither the wrong checksum nor the empty name added a row.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM htblscheduletypes WHERE name IN ('Holiday', 'Training', '')"));

            // A colour change answers with the plain text "ok", so Forms.Text is used rather than
            // Act.
            Assert.Equal("ok", Forms.Text(admin, site.BaseUrl + Actions, "action", "scheduletypecolor", "id", id.ToString(), "color", "#0000ff"));
            Act("action", "setscheduletypedefault", "id", id.ToString());
            Assert.Equal(id, Count("SELECT typeid FROM htblscheduletypes WHERE [default] = 1"));
            Assert.Equal("#0000ff", site.Scalar("SELECT color FROM htblscheduletypes WHERE typeid = @p0", id));

            site.Scalar("INSERT INTO htblschedule (typeid, title) VALUES (@p0, 'Away')", id);
            // Deleting a type moves its events to the type given as newid, so the Away event
            // survives with typeid 1.
            Assert.False((bool)Act("action", "deletescheduletype", "id", id.ToString(), "newid", "1")["Error"]);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM htblscheduletypes WHERE typeid = @p0", id));
            Assert.Equal(1L, Count("SELECT typeid FROM htblschedule WHERE title = 'Away'"));
        }

        [Fact]
        public void BusinessHoursAreSavedAndATimeThatIsNoTimeIsRefused()
        {
            // The fields go as name/value pairs: noworksat=1, plus an opening and a closing time
            // for every day, e.g. hours[businessmon]=09:00 and hours[businessmon2]=18:30.
            var hours = new System.Collections.Generic.List<string> { "action", "setbusinesshours", "hours[noworksat]", "1" };
            foreach (string day in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" })
                hours.AddRange(new[] { "hours[business" + day + "]", "09:00", "hours[business" + day + "2]", "18:30" });
            Assert.False((bool)Act(hours.ToArray())["Error"]);
            // The stored row is expected to hold satnot 1 and sunnot 0.
            Assert.Equal("09:00|18:30|1|0", Convert.ToString(site.Scalar("SELECT strftime('%H:%M', mon) || '|' || strftime('%H:%M', fri2) || '|' || satnot || '|' || sunnot FROM htblbusinesshours")));

            // Each value follows its name in the list, so this replaces Monday's opening time.
            // 25:00 is refused, and the stored 09:00 stays.
            hours[hours.IndexOf("hours[businessmon]") + 1] = "25:00";
            Assert.Equal("Please enter a correct time format.", (string)Act(hours.ToArray())["Emsg"]);
            Assert.Equal("09:00", site.Scalar("SELECT strftime('%H:%M', mon) FROM htblbusinesshours"));
        }
    }
}

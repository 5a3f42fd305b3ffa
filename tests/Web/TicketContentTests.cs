/*
 * Manages help desk ticket content over HTTP as the administrator, then checks the results in the
 * database and on the TicketContent page. Most tests post directly to the actions endpoint through
 * Post and parse its JSON Error and Emsg fields. Others submit the page's own forms through
 * Forms.Of and Forms.Submit. Adds carry a chksm value computed by Forms.Checksum over the named
 * fields, and a wrong checksum leaves nothing stored. Tests that change shared defaults restore
 * them before they finish, because the class shares one database.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The help desk's ticket content through configuration/TicketContent: types, states,
    /// priorities, sources, custom fields and templates, as the administrator.
    /// </summary>
    public class TicketContentTests : IClassFixture<SiteFixture>
    {
        readonly SiteFixture site;
        readonly HttpClient admin;

        public TicketContentTests(SiteFixture site)
        {
            this.site = site;
            admin = site.Administrator();
        }

        /// <summary>
        /// Endpoint for all direct actions. It is rebuilt from the fixture's base URL on each use.
        /// </summary>
        string Url => site.BaseUrl + "configuration/TicketContent/TicketContentActions.aspx";

        /// <summary>Posts the action as the page's forms do (a postback) and returns the answer.</summary>
        string Post(string action, params string[] fields)
        {
            // Sends an empty __EVENTTARGET beside the action, as a page postback would.
            var form = new Dictionary<string, string> { { "action", action }, { "__EVENTTARGET", "" } };
            // fields alternates name and value. An odd count would read past the end of the array
            // on the last name.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            // The body is returned whatever the status, and callers parse it as JSON or search it
            // for text.
            var answer = admin.PostAsync(Url, new FormUrlEncodedContent(form)).Result;
            return answer.Content.ReadAsStringAsync().Result;
        }

        int Count(string sql, params object[] values) => Convert.ToInt32(site.Scalar(sql, values));

        [Fact]
        public void TicketTypeIsAddedGivenACustomFieldAndDeleted()
        {
            // The checksum covers only the type name. defteam 1 should link the new type to team 1
            // through htbltickettypeteams.
            var added = JObject.Parse(Post("addtickettype", "typename", "Change", "icon", "incident.png", "defagent", "0",
                "defnotetype", "1", "defteam", "1", "initialdescription", "0", "extraticketoptions", "0", "chksm", Forms.Checksum("Change")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int typeid = Count("SELECT tickettypeid FROM htbltickettypes WHERE typename = 'Change'");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypeteams WHERE teamid = 1 AND tickettypeid = @p0", typeid));

            Post("addcustomfield", "name", "Site", "labeltext", "Site", "type", "1", "nroffields", "0", "chksm", Forms.Checksum("Site"));
            int fieldid = Count("SELECT fieldid FROM htblcustomfields WHERE name = 'Site'");
            // fieldsJSON is an object keyed by position, 0 here, holding each field's settings.
            // Setting required true should store requiredoncreation 1 on the type's link row.
            string fields = "{\"0\":{\"id\":" + fieldid + ",\"order\":0,\"agentsOnly\":false,\"required\":true,\"requiredOnClosing\":false," +
                "\"linked\":false,\"collapsed\":false,\"selected\":true,\"parentvalueid\":null}}";
            Post("altertypecustomfields", "id", typeid.ToString(), "fieldsJSON", fields);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypecustomfield WHERE requiredoncreation = 1 AND tickettypeid = @p0 AND fieldid = @p1", typeid, fieldid));

            string page = site.BaseUrl + "configuration/TicketContent/Default.aspx";
            Assert.Contains(">Change<", admin.GetStringAsync(page).Result);
            // Deletes the type and names type 1 in newid. Its custom field links must disappear
            // with it.
            var deleted = JObject.Parse(Post("deltickettype", "id", typeid.ToString(), "newid", "1"));
            Assert.False((bool)deleted["Error"], (string)deleted["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htbltickettypes WHERE tickettypeid = @p0", typeid));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htbltickettypecustomfield WHERE tickettypeid = @p0", typeid));
            Assert.DoesNotContain(">Change<", admin.GetStringAsync(page).Result);
        }

        [Fact]
        public void ATypesCustomFieldsAreSavedWithANewFieldBesideAnExistingOne()
        {
            Post("addtickettype", "typename", "Access", "icon", "incident.png", "defagent", "0", "defnotetype", "1", "defteam", "1",
                "initialdescription", "0", "extraticketoptions", "0", "chksm", Forms.Checksum("Access"));
            int typeid = Count("SELECT tickettypeid FROM htbltickettypes WHERE typename = 'Access'");
            Post("addcustomfield", "name", "Room", "labeltext", "Room", "type", "1", "nroffields", "0", "chksm", Forms.Checksum("Room"));
            Post("addcustomfield", "name", "Badge", "labeltext", "Badge", "type", "1", "nroffields", "0", "chksm", Forms.Checksum("Badge"));
            int room = Count("SELECT fieldid FROM htblcustomfields WHERE name = 'Room'"), badge = Count("SELECT fieldid FROM htblcustomfields WHERE name = 'Badge'");
            // Builds one field entry. typefieldid is null for a field the type does not have yet
            // and is the existing link id for one it already has.
            Func<int, int, string, string> field = (id, order, typefieldid) => "{\"id\":" + id + ",\"order\":" + order + ",\"agentsOnly\":false,\"required\":false," +
                "\"requiredOnClosing\":false,\"linked\":false,\"collapsed\":false,\"selected\":true,\"parentvalueid\":null,\"typefieldid\":" + typefieldid + "}";
            Post("altertypecustomfields", "id", typeid.ToString(), "fieldsJSON", "{\"0\":" + field(room, 0, "null") + "}");
            // Reads the link id created for Room so the next save can refer to it.
            int roomTypeField = Count("SELECT tickettypecustomfieldid FROM htbltickettypecustomfield WHERE tickettypeid = @p0 AND fieldid = @p1", typeid, room);

            // The second save keeps Room, now at order 1, and adds Badge at order 0. Room's
            // existing link row must be updated to orderindex 1, and a link row for Badge must be
            // created.
            Post("altertypecustomfields", "id", typeid.ToString(), "fieldsJSON", "{\"0\":" + field(room, 1, roomTypeField.ToString()) + ",\"1\":" + field(badge, 0, "null") + "}");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypecustomfield WHERE tickettypeid = @p0 AND fieldid = @p1 AND orderindex = 1", typeid, room));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypecustomfield WHERE tickettypeid = @p0 AND fieldid = @p1", typeid, badge));
            // Removes the test type so later tests counting types are unaffected.
            Post("deltickettype", "id", typeid.ToString(), "newid", "1");
        }

        [Fact]
        public void StateIsAddedAndMovedUp()
        {
            // For a state, the checksum is taken over the name followed directly by the
            // description, which gives WaitingOn the user.
            var added = JObject.Parse(Post("addticketstate", "statename", "Waiting", "description", "On the user", "color", "#ffcc00",
                "chksm", Forms.Checksum("WaitingOn the user")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int stateid = Count("SELECT ticketstateid FROM htblticketstates WHERE statename = 'Waiting'");
            // The new state is placed at sortorder 3.
            Assert.Equal(3, Count("SELECT sortorder FROM htblticketstates WHERE ticketstateid = @p0", stateid));

            // Swaps the new state with state 2. id takes sort2 (2) and oid takes sort (3), so the
            // two sort orders trade places.
            Post("statesortchange", "id", stateid.ToString(), "oid", "2", "sort", "3", "sort2", "2");
            Assert.Equal(2, Count("SELECT sortorder FROM htblticketstates WHERE ticketstateid = @p0", stateid));
            Assert.Equal(3, Count("SELECT sortorder FROM htblticketstates WHERE ticketstateid = 2"));
            Assert.Contains("Waiting", admin.GetStringAsync(site.BaseUrl + "configuration/TicketContent/Default.aspx").Result);
        }

        [Fact]
        public void PriorityIsMadeDefaultAndTheDefaultIsNotDeleted()
        {
            var added = JObject.Parse(Post("addpriority", "priority", "Urgent", "color", "#ff0000", "chksm", Forms.Checksum("Urgent")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int priority = Count("SELECT priority FROM htblpriorities WHERE name = 'Urgent'");

            // Makes the new priority the default in htblsetup.
            Post("selectchange", "type", "defaultpriority", "val", priority.ToString());
            Assert.Equal(priority, Count("SELECT defaultpriority FROM htblsetup"));

            // Deleting the default priority is refused even though a replacement id is given, and
            // the row stays.
            var refused = JObject.Parse(Post("delpriority", "id", priority.ToString(), "newid", "1"));
            Assert.True((bool)refused["Error"]);
            Assert.Equal("Cannot delete the default priority.", (string)refused["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblpriorities WHERE priority = @p0", priority));
            // Puts the default back to priority 2 so the shared setup holds its earlier value for
            // other tests.
            Post("selectchange", "type", "defaultpriority", "val", "2");
        }

        [Fact]
        public void SourceIsAddedMadeDefaultAndDeletedOnlyWhenNotDefault()
        {
            // Sources are added without a checksum field.
            var added = JObject.Parse(Post("addticketsource", "name", "Phone", "description", "By phone", "icon", "email.png"));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int sourceid = Count("SELECT sourceid FROM htblsource WHERE name = 'Phone'");
            // The test expects the new source to receive id 51.
            Assert.Equal(51, sourceid);

            Post("setdefsource", "sid", "51");
            Assert.Equal(51, Count("SELECT defaultsourceid FROM htblsetup"));
            // Deleting the default source is refused, even with a replacement given in repl.
            var refused = JObject.Parse(Post("delsource", "sid", "51", "repl", "1"));
            Assert.Equal("Can't delete the default source.", (string)refused["Emsg"]);

            // Once the default goes back to source 1, the same delete succeeds.
            Post("setdefsource", "sid", "1");
            var deleted = JObject.Parse(Post("delsource", "sid", "51", "repl", "1"));
            Assert.False((bool)deleted["Error"], (string)deleted["Emsg"]);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblsource WHERE sourceid = 51"));
        }

        [Fact]
        public void CustomFieldGetsTwoValuesAndOneIsRemoved()
        {
            // Type 4 with nroffields 2 takes the values val1 and val2 with their colours. The
            // checksum covers the name and both values concatenated, which gives FloorGroundFirst.
            var added = JObject.Parse(Post("addcustomfield", "name", "Floor", "labeltext", "Floor", "type", "4", "nroffields", "2",
                "val1", "Ground", "val2", "First", "color21", "#00ff00", "color22", "#0000ff", "chksm", Forms.Checksum("FloorGroundFirst")));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            int fieldid = Count("SELECT fieldid FROM htblcustomfields WHERE name = 'Floor'");
            // Besides the two given values, the field also has a Filled In value, three in total.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM htblcustomfieldvalues WHERE fieldid = @p0 AND value IN ('Filled In', 'Ground', 'First')", fieldid));

            int valueid = Count("SELECT fieldvalueid FROM htblcustomfieldvalues WHERE value = 'First'");
            Post("removevalue", "id", valueid.ToString());
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblcustomfieldvalues WHERE fieldvalueid = @p0", valueid));
            // Removing one value leaves the other two of the three.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM htblcustomfieldvalues WHERE fieldid = @p0", fieldid));
        }

        [Fact]
        public void TemplateIsAddedInANewCategory()
        {
            Post("addtemplatecategory", "name", "Network");
            int categoryid = Count("SELECT categoryid FROM htbltemplatecategories WHERE name = 'Network'");

            string page = site.BaseUrl + "configuration/TicketContent/Default.aspx";
            // Submits the page's own add-template form, found by its action value, instead of
            // posting directly to the endpoint.
            var added = JObject.Parse(Forms.Submit(admin, page, Forms.Of(admin.GetStringAsync(page).Result, "value=\"addtemplate\"",
                "name", "Reboot", "cid", categoryid.ToString(), "templatetext", "Please reboot.", "chksm", Forms.Checksum("Reboot"))));
            Assert.False((bool)added["Error"], (string)added["Emsg"]);
            Assert.Equal("Please reboot.", site.Scalar("SELECT text FROM htbltemplates WHERE name = 'Reboot' AND categoryid = @p0", categoryid));
        }

        [Fact]
        public void EachKindIsDeletedThroughThePagesDeleteForms()
        {
            string page = site.BaseUrl + "configuration/TicketContent/Default.aspx";
            // Fetches the page again before each submit, so each delete form is scraped from the
            // current page and reflects what the earlier steps changed.
            Func<string, string[], string> submit = (action, changes) => Forms.Submit(admin, page, Forms.Of(admin.GetStringAsync(page).Result, "value=\"" + action + "\"", changes));
            Post("addtickettype", "typename", "Obsolete", "icon", "incident.png", "defagent", "0", "defnotetype", "1", "defteam", "1",
                "initialdescription", "0", "extraticketoptions", "0", "chksm", Forms.Checksum("Obsolete"));
            Post("addticketstate", "statename", "Parked", "description", "", "color", "#000000", "chksm", Forms.Checksum("Parked"));
            Post("addpriority", "priority", "Someday", "color", "#000000", "chksm", Forms.Checksum("Someday"));
            Post("addticketsource", "name", "Fax", "description", "By fax", "icon", "email.png");
            Post("addcustomfield", "name", "Desk", "labeltext", "Desk", "type", "1", "nroffields", "0", "chksm", Forms.Checksum("Desk"));
            Post("addtemplatecategory", "name", "Printing");
            int categoryid = Count("SELECT categoryid FROM htbltemplatecategories WHERE name = 'Printing'");
            // Adding a template to the new category means the category cannot be deleted yet.
            Post("addtemplate", "name", "Toner", "cid", categoryid.ToString(), "templatetext", "New toner.", "inlineattachments", "0", "chksm", Forms.Checksum("Toner"));

            Assert.Contains("\"Error\":false", submit("deltickettype", new[] { "id", Count("SELECT tickettypeid FROM htbltickettypes WHERE typename = 'Obsolete'").ToString() }));
            Assert.Contains("\"Error\":false", submit("delticketstate", new[] { "id", Count("SELECT ticketstateid FROM htblticketstates WHERE statename = 'Parked'").ToString() }));
            Assert.Contains("\"Error\":false", submit("delpriority", new[] { "id", Count("SELECT priority FROM htblpriorities WHERE name = 'Someday'").ToString() }));
            Assert.Contains("\"Error\":false", submit("delsource", new[] { "sid", Count("SELECT sourceid FROM htblsource WHERE name = 'Fax'").ToString() }));
            // The custom field delete's response is not asserted; only the zero count at the end
            // checks it.
            submit("delcustomfield", new[] { "fieldid", Count("SELECT fieldid FROM htblcustomfields WHERE name = 'Desk'").ToString() });
            // A category that still holds templates is refused with this message, so the template
            // has to be deleted first.
            Assert.Contains("This category still has some templates.", submit("delCat", new[] { "categoryid", categoryid.ToString() }));
            submit("deltemplate", new[] { "templateid", Count("SELECT templateid FROM htbltemplates WHERE name = 'Toner'").ToString() });
            Assert.Contains("\"Error\":false", submit("delCat", new[] { "categoryid", categoryid.ToString() }));
            // The sum of all the counts is zero only if every kind, and the category, was deleted.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htbltickettypes WHERE typename = 'Obsolete'") + Count("SELECT COUNT(*) FROM htblticketstates WHERE statename = 'Parked'")
                + Count("SELECT COUNT(*) FROM htblpriorities WHERE name = 'Someday'") + Count("SELECT COUNT(*) FROM htblsource WHERE name = 'Fax'")
                + Count("SELECT COUNT(*) FROM htblcustomfields WHERE name = 'Desk'") + Count("SELECT COUNT(*) FROM htbltemplates WHERE name = 'Toner'")
                + Count("SELECT COUNT(*) FROM htbltemplatecategories WHERE categoryid = @p0", categoryid));
        }

        [Fact]
        public void EmptyNamesBadChecksumsAndContentInUseAreRefused()
        {
            // The checksum here is valid, so only the empty name causes the refusal.
            Post("addtickettype", "typename", "", "icon", "incident.png", "defagent", "0", "defnotetype", "1", "defteam", "1",
                "initialdescription", "0", "extraticketoptions", "0", "chksm", Forms.Checksum(""));
            // One checksum is the correct value with a 1 appended and the other is 0. Both are
            // refused and nothing is stored.
            Post("addpriority", "priority", "Forged", "color", "#000000", "chksm", Forms.Checksum("Forged") + "1");
            Post("addticketstate", "statename", "Forged", "description", "", "color", "#000000", "chksm", "0");
            // Only the single existing ticket type is present, so the type with the empty name was
            // not added.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypes"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblpriorities WHERE name = 'Forged'"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM htblticketstates WHERE statename = 'Forged'"));

            // Type 1 and state 2 are the defaults here. Their deletes are refused with these
            // messages, and both rows remain.
            var defaultType = JObject.Parse(Post("deltickettype", "id", "1", "newid", "1"));
            Assert.Equal("Cannot delete the default ticket type.", (string)defaultType["Emsg"]);
            var defaultState = JObject.Parse(Post("delticketstate", "id", "2", "newid", "1"));
            Assert.Equal("Cannot delete the default state.", (string)defaultState["Emsg"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htbltickettypes WHERE tickettypeid = 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM htblticketstates WHERE ticketstateid = 2"));
        }
    }
}

// Stand-in for DDay.iCal (DDay.iCal), which no registry serves: loading the calendars of an .ics file (RFC 5545)
// and reading their events (start, end, summary, description, location, priority, attendees), as the help desk
// reads a ticket's calendar attachment. The served Ical.Net needs a package that is not served, so the lines are
// read here: folded lines joined, text values unescaped, dates as DATE or DATE-TIME (UTC with Z).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace DDay.iCal
{
    /// <summary>An iCalendar object: its name (VEVENT for an event).</summary>
    public interface ICalendarObject
    {
        string Name { get; }
    }

    /// <summary>A date and time of an event.</summary>
    public interface IDateTime
    {
        DateTime Value { get; }
        string ToString(string format);
    }

    /// <summary>An attendee of an event: its address, whether a reply is asked, and the object it belongs to.</summary>
    public interface IAttendee
    {
        ICalendarObject AssociatedObject { get; }
        Uri Value { get; }
        bool RSVP { get; }
    }

    /// <summary>An event of a calendar.</summary>
    public interface IEvent : ICalendarObject
    {
        IDateTime Start { get; }
        IDateTime End { get; }
        string Summary { get; }
        string Description { get; }
        string Location { get; }
        int Priority { get; }
        IList<IAttendee> Attendees { get; }
    }

    /// <summary>A calendar: its events.</summary>
    public interface IICalendar
    {
        IList<IEvent> Events { get; }
    }

    /// <summary>The calendars of one file.</summary>
    public interface IICalendarCollection : IList<IICalendar>
    {
    }

    public class iCalendarCollection : List<IICalendar>, IICalendarCollection
    {
    }

    /// <summary>A calendar (VCALENDAR).</summary>
    public class iCalendar : IICalendar
    {
        private readonly List<IEvent> _events = new List<IEvent>();

        public IList<IEvent> Events { get { return _events; } }

        /// <summary>Every calendar that the file holds.</summary>
        public static IICalendarCollection LoadFromFile(string filepath)
        {
            var collection = new iCalendarCollection();
            iCalendar calendar = null;
            Event ev = null;
            foreach (var line in Unfold(File.ReadAllLines(filepath)))
            {
                var colon = ValueStart(line);
                if (colon < 0)
                {
                    continue;
                }
                var head = line.Substring(0, colon).Split(';');
                var name = head[0].ToUpperInvariant();
                var value = line.Substring(colon + 1);
                var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var i = 1; i < head.Length; i++)
                {
                    var eq = head[i].IndexOf('=');
                    if (eq > 0)
                    {
                        parameters[head[i].Substring(0, eq)] = head[i].Substring(eq + 1).Trim('"');
                    }
                }

                if (name == "BEGIN" && value.Equals("VCALENDAR", StringComparison.OrdinalIgnoreCase))
                {
                    calendar = new iCalendar();
                    collection.Add(calendar);
                }
                else if (name == "BEGIN" && value.Equals("VEVENT", StringComparison.OrdinalIgnoreCase) && calendar != null)
                {
                    ev = new Event();
                    calendar._events.Add(ev);
                }
                else if (name == "END" && value.Equals("VEVENT", StringComparison.OrdinalIgnoreCase))
                {
                    ev = null;
                }
                else if (name == "END" && value.Equals("VCALENDAR", StringComparison.OrdinalIgnoreCase))
                {
                    calendar = null;
                }
                else if (ev != null)
                {
                    // Lines of a component nested in an event, such as VALARM, reach the event
                    // here, so an alarm's DESCRIPTION replaces the event's in this stub. DDay.iCal
                    // keeps alarms as separate objects.
                    ev.Read(name, parameters, value);
                }
            }
            return collection;
        }

        private static IEnumerable<string> Unfold(string[] lines)
        {
            var current = new StringBuilder();
            foreach (var line in lines)
            {
                if ((line.StartsWith(" ") || line.StartsWith("\t")) && current.Length > 0)
                {
                    current.Append(line, 1, line.Length - 1);
                    continue;
                }
                if (current.Length > 0)
                {
                    yield return current.ToString();
                }
                current.Clear().Append(line);
            }
            if (current.Length > 0)
            {
                yield return current.ToString();
            }
        }

        /// <summary>The colon that ends the name and parameters (a quoted parameter may hold one).</summary>
        private static int ValueStart(string line)
        {
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                {
                    quoted = !quoted;
                }
                else if (line[i] == ':' && !quoted)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    internal class Event : IEvent
    {
        private readonly List<IAttendee> _attendees = new List<IAttendee>();
        private Date _end;
        private TimeSpan? _duration;

        public string Name { get { return "VEVENT"; } }
        public IDateTime Start { get; private set; }
        public IDateTime End
        {
            get { return _end ?? (Start != null && _duration.HasValue ? new Date(Start.Value + _duration.Value) : null); }
        }
        public string Summary { get; private set; }
        public string Description { get; private set; }
        public string Location { get; private set; }
        public int Priority { get; private set; }
        public IList<IAttendee> Attendees { get { return _attendees; } }

        internal void Read(string name, Dictionary<string, string> parameters, string value)
        {
            // RRULE, EXDATE and other unlisted properties are dropped in this stub. DDay.iCal
            // reads recurrence rules and keeps the other properties.
            switch (name)
            {
                case "DTSTART":
                    // The TZID parameter is ignored, so a start with a time zone comes back as an
                    // unspecified-kind time. DDay.iCal ties it to that zone.
                    Start = Date.Parse(value);
                    break;
                case "DTEND":
                    _end = Date.Parse(value);
                    break;
                case "DURATION":
                    _duration = XmlConvert.ToTimeSpan(value);
                    break;
                case "SUMMARY":
                    Summary = Unescape(value);
                    break;
                case "DESCRIPTION":
                    Description = Unescape(value);
                    break;
                case "LOCATION":
                    Location = Unescape(value);
                    break;
                case "PRIORITY":
                    Priority = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "ATTENDEE":
                    string rsvp;
                    _attendees.Add(new Attendee(this, new Uri(value),
                        parameters.TryGetValue("RSVP", out rsvp) && rsvp.Equals("TRUE", StringComparison.OrdinalIgnoreCase)));
                    break;
            }
        }

        private static string Unescape(string value)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    sb.Append(value[i] == 'n' || value[i] == 'N' ? '\n' : value[i]);
                }
                else
                {
                    sb.Append(value[i]);
                }
            }
            return sb.ToString();
        }
    }

    internal class Attendee : IAttendee
    {
        internal Attendee(ICalendarObject owner, Uri value, bool rsvp)
        {
            AssociatedObject = owner;
            Value = value;
            RSVP = rsvp;
        }

        public ICalendarObject AssociatedObject { get; private set; }
        public Uri Value { get; private set; }
        public bool RSVP { get; private set; }
    }

    internal class Date : IDateTime
    {
        internal Date(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; private set; }

        /// <summary>A DATE (yyyyMMdd) or DATE-TIME (yyyyMMddTHHmmss, Z for UTC).</summary>
        internal static Date Parse(string value)
        {
            var utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
            var text = utc ? value.Substring(0, value.Length - 1) : value;
            var date = DateTime.ParseExact(text, new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return new Date(utc ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date);
        }

        public string ToString(string format)
        {
            return Value.ToString(format);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}

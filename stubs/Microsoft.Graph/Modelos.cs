// Stands in for the Microsoft Graph SDK v4 model classes (Microsoft.Graph namespace): only the members ClienteGraph and OrganizadorDTO use, with Graph's camelCase JSON names.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>
    /// Plain serializable shapes: each property carries Graph's JSON name, Entity's extension data
    /// keeps any JSON property not declared here, and Date reads and writes itself as a yyyy-MM-dd
    /// string through its nested converter.
    /// </summary>
    public class Entity
    {
        [JsonPropertyName("id")] public string Id { get; set; }
        [JsonExtensionData] public IDictionary<string, object> AdditionalData { get; set; }
    }
    public class User : Entity { }
    public class Place : Entity { }
    public class Event : Entity
    {
        [JsonPropertyName("subject")] public string Subject { get; set; }
        [JsonPropertyName("body")] public ItemBody Body { get; set; }
        [JsonPropertyName("start")] public DateTimeTimeZone Start { get; set; }
        [JsonPropertyName("end")] public DateTimeTimeZone End { get; set; }
        [JsonPropertyName("location")] public Location Location { get; set; }
        [JsonPropertyName("isOnlineMeeting")] public bool? IsOnlineMeeting { get; set; }
        [JsonPropertyName("attendees")] public IEnumerable<Attendee> Attendees { get; set; }
        [JsonPropertyName("allowNewTimeProposals")] public bool? AllowNewTimeProposals { get; set; }
        [JsonPropertyName("recurrence")] public PatternedRecurrence Recurrence { get; set; }
        [JsonPropertyName("organizer")] public Recipient Organizer { get; set; }
    }
    public class ItemBody
    {
        [JsonPropertyName("contentType")] public BodyType? ContentType { get; set; }
        [JsonPropertyName("content")] public string Content { get; set; }
    }
    public class DateTimeTimeZone
    {
        [JsonPropertyName("dateTime")] public string DateTime { get; set; }
        [JsonPropertyName("timeZone")] public string TimeZone { get; set; }
    }
    public class Location
    {
        [JsonPropertyName("displayName")] public string DisplayName { get; set; }
        [JsonPropertyName("locationEmailAddress")] public string LocationEmailAddress { get; set; }
    }
    public class EmailAddress
    {
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("address")] public string Address { get; set; }
    }
    public class Recipient
    {
        [JsonPropertyName("emailAddress")] public EmailAddress EmailAddress { get; set; }
    }
    public class Attendee : Recipient
    {
        [JsonPropertyName("type")] public AttendeeType? Type { get; set; }
    }
    public class PatternedRecurrence
    {
        [JsonPropertyName("pattern")] public RecurrencePattern Pattern { get; set; }
        [JsonPropertyName("range")] public RecurrenceRange Range { get; set; }
    }
    public class RecurrencePattern
    {
        [JsonPropertyName("type")] public RecurrencePatternType? Type { get; set; }
        [JsonPropertyName("interval")] public int? Interval { get; set; }
        [JsonPropertyName("month")] public int? Month { get; set; }
        [JsonPropertyName("dayOfMonth")] public int? DayOfMonth { get; set; }
        [JsonPropertyName("daysOfWeek")] public IEnumerable<DayOfWeek> DaysOfWeek { get; set; }
        [JsonPropertyName("firstDayOfWeek")] public DayOfWeek? FirstDayOfWeek { get; set; }
    }
    public class RecurrenceRange
    {
        [JsonPropertyName("type")] public RecurrenceRangeType? Type { get; set; }
        [JsonPropertyName("startDate")] public Date StartDate { get; set; }
        [JsonPropertyName("recurrenceTimeZone")] public string RecurrenceTimeZone { get; set; }
        [JsonPropertyName("numberOfOccurrences")] public int? NumberOfOccurrences { get; set; }
    }
    public enum BodyType { Text, Html }
    public enum AttendeeType { Required, Optional, Resource }
    /// <summary>
    /// Only three values here; the SDK's enum also has RelativeMonthly, AbsoluteYearly and
    /// RelativeYearly.
    /// </summary>
    public enum RecurrencePatternType { Daily, Weekly, AbsoluteMonthly }
    /// <summary>
    /// Only Numbered here; the SDK's enum also has EndDate and NoEnd.
    /// </summary>
    public enum RecurrenceRangeType { Numbered }
    public enum DayOfWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday }

    [JsonConverter(typeof(ConversorDate))]
    public class Date
    {
        /// <summary>
        /// The day is kept private; the SDK's Date also exposes Year, Month and Day, which this
        /// stub lacks.
        /// </summary>
        readonly System.DateTime fecha;
        public Date(int year, int month, int day) { fecha = new System.DateTime(year, month, day); }
        public override string ToString() => fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        class ConversorDate : JsonConverter<Date>
        {
            public override Date Read(ref Utf8JsonReader r, System.Type t, JsonSerializerOptions o) { var d = System.DateTime.Parse(r.GetString(), CultureInfo.InvariantCulture); return new Date(d.Year, d.Month, d.Day); }
            public override void Write(Utf8JsonWriter w, Date v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString());
        }
    }
}

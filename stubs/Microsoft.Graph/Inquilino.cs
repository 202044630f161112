// Stands in for the Office 365 tenant behind graph.microsoft.com/v1.0, in process: user and room mailboxes registered
// by the caller, room places, calendars (create, update, read, delete), $filter, calendarView and paging, as Graph answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Microsoft.Graph
{
    public static class Inquilino
    {
        class Buzon { public string Id, Email, Nombre; public JsonObject Sala; public List<JsonObject> Eventos = new List<JsonObject>(); }
        static readonly List<Buzon> buzones = new List<Buzon>();
        /// <summary>
        /// Every list here is paged at 10 items. Graph's own default page size is 10 for events but
        /// 100 for users.
        /// </summary>
        const int TamanoPagina = 10;
        static readonly CultureInfo CI = CultureInfo.InvariantCulture;

        /// <summary>Registers a user mailbox; returns its id.</summary>
        public static string AltaUsuario(string upn, string displayName) => Alta(upn, displayName, null);

        /// <summary>Registers a room mailbox and its room place (what Graph returns under places/microsoft.graph.room); returns its id.</summary>
        public static string AltaSala(string email, string nickname, int capacity, string audioDeviceName, string videoDeviceName, string bookingType) =>
            Alta(email, nickname, new JsonObject { ["emailAddress"] = email, ["displayName"] = nickname, ["nickname"] = nickname, ["capacity"] = capacity,
                ["audioDeviceName"] = audioDeviceName, ["videoDeviceName"] = videoDeviceName, ["bookingType"] = bookingType });

        public static void Vaciar() { lock (buzones) buzones.Clear(); }

        /// <summary>The events in that mailbox's calendar (for a room, also those it is invited to), as Graph reads them (UTC).</summary>
        public static List<Event> Eventos(string email)
        {
            lock (buzones) return Calendario(Buscar(email)).Select(e => Salida(e).Deserialize<Event>(BaseRequest.Opciones)).ToList();
        }

        static string Alta(string email, string nombre, JsonObject sala)
        {
            var b = new Buzon { Id = Guid.NewGuid().ToString(), Email = email, Nombre = nombre, Sala = sala };
            if (sala != null) sala["id"] = b.Id;
            lock (buzones) buzones.Add(b);
            return b.Id;
        }

        static Buzon Buscar(string idOCorreo) => buzones.FirstOrDefault(b => b.Id == idOCorreo || string.Equals(b.Email, idOCorreo, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A room sees every event in other mailboxes that lists it as an attendee, straight from
        /// the organizer's calendar, with no accept or decline step. Exchange instead books the
        /// room through its own copy of the meeting.
        /// </summary>
        static IEnumerable<JsonObject> Calendario(Buzon b) => b == null ? Enumerable.Empty<JsonObject>() : b.Eventos.Concat(b.Sala == null ? Enumerable.Empty<JsonObject>() :
            buzones.Where(o => o != b).SelectMany(o => o.Eventos).Where(e => (e["attendees"] as JsonArray)?.Any(a =>
                string.Equals((string)a?["emailAddress"]?["address"], b.Email, StringComparison.OrdinalIgnoreCase)) == true));

        internal static string Atender(string metodo, string url, string cuerpo)
        {
            lock (buzones)
            {
                var partes = url.Substring(GraphServiceClient.BaseUrl.Length).Split(new[] { '?' }, 2);
                string ruta = partes[0].TrimEnd('/');
                var q = (partes.Length > 1 ? partes[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
                if (ruta == "/users")
                    return Lista(buzones.Select(b => new JsonObject { ["id"] = b.Id, ["displayName"] = b.Nombre, ["mail"] = b.Email, ["userPrincipalName"] = b.Email }), q, ruta);
                if (ruta == "/places/microsoft.graph.room")
                    return Lista(buzones.Where(b => b.Sala != null).Select(b => (JsonObject)b.Sala.DeepClone()), q, ruta);
                var s = ruta.Split('/');
                var buzon = s.Length > 2 && s[1] == "users" ? Buscar(Uri.UnescapeDataString(s[2])) : null;
                // A missing mailbox, and likewise a missing event further on, throws a plain
                // Exception carrying Graph's message text. The SDK instead throws a
                // ServiceException with the 404 status.
                if (buzon == null) throw new Exception("Resource '" + ruta + "' does not exist or one of its queried reference-property objects are not present.");
                string resto = string.Join("/", s.Skip(3));
                if (resto.StartsWith("calendar/")) resto = resto.Substring(9);
                if (resto == "calendarView")
                {
                    DateTime desde = Instante(q["startDateTime"]), hasta = Instante(q["endDateTime"]);
                    return Lista(Calendario(buzon).SelectMany(Ocurrencias).Where(e => Utc(e["start"]) < hasta && Utc(e["end"]) > desde)
                        .OrderBy(e => Utc(e["start"])).Select(Salida), q, ruta);
                }
                if (resto == "events" && metodo == "POST")
                {
                    var nuevo = JsonNode.Parse(cuerpo).AsObject();
                    nuevo["id"] = Guid.NewGuid().ToString("N");
                    nuevo["organizer"] = new JsonObject { ["emailAddress"] = new JsonObject { ["name"] = buzon.Nombre, ["address"] = buzon.Email } };
                    Normalizar(nuevo);
                    buzon.Eventos.Add(nuevo);
                    return Salida(nuevo).ToJsonString();
                }
                if (resto == "events") return Lista(buzon.Eventos.Select(Salida), q, ruta);
                var ev = buzon.Eventos.FirstOrDefault(e => resto == "events/" + (string)e["id"]);
                if (ev == null) throw new Exception("The specified object was not found in the store.");
                if (metodo == "DELETE") { buzon.Eventos.Remove(ev); return null; }
                if (metodo == "PATCH")
                {
                    foreach (var p in JsonNode.Parse(cuerpo).AsObject().ToList()) ev[p.Key] = p.Value?.DeepClone();
                    Normalizar(ev);
                }
                return Salida(ev).ToJsonString();
            }
        }

        // A page of TamanoPagina items after $filter and $skip, with @odata.nextLink when more follow.
        static string Lista(IEnumerable<JsonObject> items, Dictionary<string, string> q, string ruta)
        {
            string filtro;
            if (q.TryGetValue("$filter", out filtro)) items = items.Where(o => Cumple(o, filtro));
            int salto = q.ContainsKey("$skip") ? int.Parse(q["$skip"]) : 0;
            var todos = items.ToList();
            var r = new JsonObject { ["value"] = new JsonArray(todos.Skip(salto).Take(TamanoPagina).Select(o => (JsonNode)o).ToArray()) };
            if (todos.Count > salto + TamanoPagina)
            {
                q["$skip"] = (salto + TamanoPagina).ToString();
                r["@odata.nextLink"] = GraphServiceClient.BaseUrl + ruta + "?" + string.Join("&", q.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            }
            return r.ToJsonString();
        }

        // $filter "path eq 'value'" / "path gt 'value'": property names case-insensitive, dates compared as dates.
        static bool Cumple(JsonObject o, string filtro)
        {
            // Only a single eq or gt clause with a quoted value is understood, and anything else
            // throws. Graph also accepts ne, lt, ge, le, and, or, functions such as startswith,
            // and unquoted numbers and booleans.
            var m = Regex.Match(filtro, @"^\s*([\w/]+)\s+(eq|gt)\s+'(.*)'\s*$");
            if (!m.Success) throw new Exception("Invalid filter clause");
            JsonNode v = o;
            foreach (var n in m.Groups[1].Value.Split('/'))
                v = (v as JsonObject)?.FirstOrDefault(p => string.Equals(p.Key, n, StringComparison.OrdinalIgnoreCase)).Value;
            string a = v?.ToString(), b = m.Groups[3].Value.Replace("''", "'");
            DateTime da, db;
            int c = DateTime.TryParse(a, CI, DateTimeStyles.None, out da) && DateTime.TryParse(b, CI, DateTimeStyles.None, out db)
                ? da.CompareTo(db) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            return m.Groups[2].Value == "eq" ? c == 0 : c > 0;
        }

        // Graph reads location back with its displayName ("" when none) and locationType, and fills the pattern's defaults.
        static void Normalizar(JsonObject ev)
        {
            var l = ev["location"] as JsonObject;
            ev["location"] = new JsonObject { ["displayName"] = (string)l?["displayName"] ?? "", ["locationType"] = "default", ["locationEmailAddress"] = (string)l?["locationEmailAddress"] };
            if (ev["recurrence"]?["pattern"] is JsonObject p)
            {
                if (p["month"] == null) p["month"] = 0;
                if (p["dayOfMonth"] == null) p["dayOfMonth"] = 0;
                if (p["firstDayOfWeek"] == null) p["firstDayOfWeek"] = "sunday";
            }
        }

        // The event as Graph returns it without a Prefer time-zone header: start and end in UTC.
        static JsonObject Salida(JsonObject ev)
        {
            var o = (JsonObject)ev.DeepClone();
            foreach (var k in new[] { "start", "end" })
                if (ev[k] != null) o[k] = new JsonObject { ["dateTime"] = Utc(ev[k]).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CI), ["timeZone"] = "UTC" };
            return o;
        }

        static DateTime Utc(JsonNode t)
        {
            string zona = (string)t["timeZone"];
            var d = DateTime.SpecifyKind(DateTime.Parse((string)t["dateTime"], CI), DateTimeKind.Unspecified);
            return zona == null || zona == "UTC" ? d : TimeZoneInfo.ConvertTimeToUtc(d, TimeZoneInfo.FindSystemTimeZoneById(zona));
        }

        static DateTime Instante(string iso) => DateTime.Parse(iso, CI, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        // calendarView expands a series into its occurrences (daily, weekly, absoluteMonthly; numbered range).
        static IEnumerable<JsonObject> Ocurrencias(JsonObject ev)
        {
            var p = ev["recurrence"]?["pattern"]; var r = ev["recurrence"]?["range"];
            if (p == null) { yield return ev; yield break; }
            DateTime ini = DateTime.Parse((string)ev["start"]["dateTime"], CI), fin = DateTime.Parse((string)ev["end"]["dateTime"], CI);
            DateTime d0 = DateTime.Parse((string)r["startDate"], CI), semana0 = d0.AddDays(-(int)d0.DayOfWeek);
            int n = (int)r["numberOfOccurrences"], cada = (int)p["interval"], hechas = 0;
            string tipo = (string)p["type"];
            var dias = (p["daysOfWeek"] as JsonArray)?.Select(x => (string)x).ToList() ?? new List<string>();
            for (var d = d0; hechas < n && d < d0.AddYears(10); d = d.AddDays(1))
            {
                // Pattern types other than daily, weekly and absoluteMonthly never match, so such
                // a series yields no occurrences, and the range must carry numberOfOccurrences.
                // Graph also expands relativeMonthly and yearly patterns, as well as endDate and
                // noEnd ranges.
                bool toca = tipo == "daily" ? (d - d0).Days % cada == 0
                    : tipo == "weekly" ? dias.Contains(d.DayOfWeek.ToString().ToLowerInvariant()) && (d - semana0).Days / 7 % cada == 0
                    : tipo == "absoluteMonthly" && d.Day == (int)p["dayOfMonth"] && ((d.Year - d0.Year) * 12 + d.Month - d0.Month) % cada == 0;
                if (!toca) continue;
                hechas++;
                var o = (JsonObject)ev.DeepClone();
                o.Remove("recurrence");
                o["start"]["dateTime"] = (d + ini.TimeOfDay).ToString("s", CI);
                o["end"]["dateTime"] = (d + ini.TimeOfDay + (fin - ini)).ToString("s", CI);
                yield return o;
            }
        }
    }
}

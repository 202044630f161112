/*
 * Connects to Microsoft Graph with an app-only client-secret credential to read room details, list
 * the bookings on room calendars and read, create, update or delete a user's events as room
 * reservations. Each public method builds its own GraphServiceClient from the tenant, client and
 * secret set by the configuration constructor, so an instance holds no connection between calls.
 * The only shared state is the static log path, which every instance writes through AppendLog.
 * SolicitarReservaSala and RecuperarReserva365 mirror each other, so a reservation written by one
 * reads back through the other. Both use the Teams prefix on the location name, the recurrence
 * letters D/S/M and the English day names, "Thrusday" included.
 */
using Azure.Identity;
using Microsoft.Graph;
using RALVAVEX.DTO;
using RALVAVEX.GraphService.dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DayOfWeek = Microsoft.Graph.DayOfWeek;

namespace RALVAVEX.GraphService
{
    public class ClienteGraph
    {
        private string roomName;
        private string roomEmail;
        /// <summary>
        /// Static, so one value serves every instance. It is used as a plain prefix with no
        /// separator added, so it must end with a directory separator when it names a folder. The
        /// file name gets the current day as yyyyMMdd plus "ClienteGraph.txt", which gives one log
        /// file per day.
        /// </summary>
        public static string pathLog { get; set; }
        /// <summary>
        /// Put in front of the room name in an event's location when a Teams meeting is requested.
        /// Reading an event back searches the location for this text to set isOnlineMeeting and
        /// strips it to recover the room name, so both sides must keep the exact same string.
        /// </summary>
        string _TEAMSMEETING = "Reunión de Microsoft Teams";

        /// <summary>
        /// Only writes a log line. tenantId, clientId, clientSecret and ZonaHoraria stay null, so
        /// the Graph methods need an instance built with the configuration constructor.
        /// </summary>
        public ClienteGraph()
        {
            AppendLog("Constructor");
        }

        /// <summary>
        /// Copies the four settings from the configuration DTO. ZonaHoraria becomes the time zone
        /// name sent with event start, end and recurrence range in SolicitarReservaSala.
        /// </summary>
        public ClienteGraph(ConfiguracionGraphDTO _configuracionGraph)
        {
            tenantId = _configuracionGraph.tenantId;
            clientId = _configuracionGraph.clientId;
            clientSecret = _configuracionGraph.clientSecret;
            ZonaHoraria = _configuracionGraph.ZonaHoraria;
        }

        private string tenantId { get; set; }
        private string clientId { get; set; } 
        private string clientSecret { get; set; }
        private string ZonaHoraria { get; set; }
        private List<RoomMeeting> Reservas { get; set; }

        /// <summary>
        /// With client credentials, the ".default" scope asks for all application permissions
        /// already granted to the app registration, not for specific delegated scopes.
        /// </summary>
        string[] scopes = new[] { "https://graph.microsoft.com/.default" };

        /// <summary>
        /// Writes one line per call. The text is flattened to a single line and stamped with the
        /// current time in the short "g" format, which is joined directly to the text with no
        /// separator.
        /// </summary>
        public void AppendLog(string text)
        {
            bool fin = false;
            while (!fin)
            {
                // The first pass records whether any CRLF was present and replaces every one of
                // them with a space. A second pass finds none and ends the loop, so the loop runs
                // at most twice. A lone "\n" or "\r" is left as it is.
                int saltoDeLinea = text.IndexOf("\r\n");
                text = text.Replace("\r\n", " ");
                if (saltoDeLinea == -1) fin = true;
            }

            // When pathLog is null or empty nothing is written and the call is silent. File errors
            // from AppendAllText are not caught here, so they reach the caller.
            if (pathLog != null && pathLog != "")
            {
                System.IO.File.AppendAllText(pathLog + DateTime.Now.ToString("yyyyMMdd") + "ClienteGraph.txt", DateTime.Now.ToString("g") + text + Environment.NewLine);
            }
        }

        /// <summary>
        /// Looks up a room by its email address and fills an InfoSalaDTO. Failures never throw: a
        /// missing room or any exception ends up as text in MensajeError, with the other fields
        /// left at their defaults.
        /// </summary>
        public async Task<InfoSalaDTO> InfoSala(string nombreSala)
        {
            AppendLog(" Info: InfoSala de :" + nombreSala);

            InfoSalaDTO dto = new InfoSalaDTO();
            try
            {
                // ServicePointManager settings are process-wide. This method sets TLS 1.2 only,
                // while the other methods set TLS 1.1 and 1.2, so the last call made decides the
                // setting for every connection in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                GraphServiceClient graphClient = new GraphServiceClient(new ClientSecretCredential(tenantId, clientId, clientSecret, options), scopes);

                var placesRequest = graphClient.Places;
                // Adds the "microsoft.graph.room" cast segment to the places URL, so only rooms
                // are listed and their room-specific properties come back in AdditionalData.
                var placeRequestBuilder1 = placesRequest.AppendSegmentToRequestUrl("microsoft.graph.room");

                // Doubling single quotes keeps an apostrophe in the address inside the OData
                // string literal. A null nombreSala yields the filter emailAddress eq '' because
                // of the null-conditional operator.
                var filtro = "emailAddress eq '" + nombreSala?.Replace("'", "''") + "'";
                var place = await new GraphServicePlacesCollectionRequestBuilder(placeRequestBuilder1, graphClient)
                    .Request().Filter(filtro)
                    .GetAsync();

                // Only the first match is used. Room email addresses are expected to be unique, so
                // any further results are ignored.
                if (place.Count > 0)
                {
                    Console.WriteLine("Información de sala " + nombreSala + " recuperada");
                    var datoSala = place[0];
                    // Each property is read with the dictionary indexer and ToString. A missing
                    // key or a null value throws, and the catch below turns that into MensajeError
                    // for the caller.
                    string apodoSala = datoSala.AdditionalData["nickname"].ToString();
                    string capacidadRalvavex = datoSala.AdditionalData["capacity"].ToString();
                    string audioVisual = datoSala.AdditionalData["audioDeviceName"].ToString();
                    string videoConferencia = datoSala.AdditionalData["videoDeviceName"].ToString();
                    string tipoReserva = datoSala.AdditionalData["bookingType"].ToString();
                    // The room counts as reservable only when bookingType is exactly "standard".
                    // Audio-visual and video-conference support count as present whenever the
                    // matching device name is not empty.
                    if (tipoReserva == "standard") { dto.Reservable = true; } else { dto.Reservable = false; }
                    if (audioVisual == "") { dto.AudioVisual = false; } else { dto.AudioVisual = true; }
                    if (videoConferencia == "") { dto.VideoConferencia = false; } else { dto.VideoConferencia = true; }

                    dto.Capacidad = capacidadRalvavex;
                    dto.NombreSala = apodoSala;
                }
                else
                {
                    dto.MensajeError = "Sala no encontrada";
                }
            }
            catch (Exception e)
            {
                AppendLog("Nombre sala: " + nombreSala + e.Message);
                AppendLog("Nombre sala: " + nombreSala + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Nombre sala: " + nombreSala + e.InnerException.StackTrace);
                }
                // The message and stack trace are joined with a colon so the caller gets the full
                // failure text in the DTO.
                dto.MensajeError = e.Message + ":" + e.StackTrace;
            }
            return dto;
        }

        /// <summary>
        /// Builds a credential and a client and returns an empty string when that works. If
        /// construction throws, it returns the message and stack trace instead. Nothing is sent to
        /// Graph and the client is not kept.
        /// </summary>
        public async Task<string> CrearClienteGraph()
        {
            AppendLog(" Info: CrearClienteGraph");
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                GraphServiceClient graphClient = new GraphServiceClient(new ClientSecretCredential(tenantId, clientId, clientSecret, options), scopes);

                return "";
            }
            catch (Exception e)
            {
                AppendLog("Creando Obj Graph: " + e.Message);
                AppendLog("Creando Obj Graph: " + e.StackTrace);
                if (e.InnerException != null) { AppendLog("Creando Obj Graph: " + e.InnerException.StackTrace); }
                return e.Message + " " + e.StackTrace;
            }


        }

        /// <summary>
        /// Gathers the bookings of several room mailboxes over one date range into a single list,
        /// in the order the rooms are given.
        /// </summary>
        public async Task<List<ReservasDTO>> ListarReservasParaInformeExcel(DateTime fechaInicio, DateTime fechaFin, List<string> nombresSalas)
        {

            List<ReservasDTO> reservasTotales = new List<ReservasDTO>();

            foreach (var _cuenta in nombresSalas)
            {
                // ReservasCalendarioEntreDosFechas catches its own errors and returns whatever it
                // collected, so a failing room adds fewer or no rows and does not stop the
                // remaining rooms.
                var reservas = await ReservasCalendarioEntreDosFechas(fechaInicio, fechaFin, _cuenta);
                if (reservas != null)
                {
                    reservasTotales.AddRange(reservas); // Append
                }

            }


            return reservasTotales;


        }

        /// <summary>
        /// Reads a mailbox's calendarView between the start of FechaInicio and the end of FechaFin.
        /// Each event becomes a ReservasDTO with local start and end text, organizer email and
        /// event id, and events with an empty location name are left out. On error it returns the
        /// rows built so far.
        /// </summary>
        public async Task<List<ReservasDTO>> ReservasCalendarioEntreDosFechas(DateTime FechaInicio, DateTime FechaFin, string _cuenta)
        {
            List<ReservasDTO> reservas = new List<ReservasDTO>();
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                 | SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                GraphServiceClient graphClient = new GraphServiceClient(new ClientSecretCredential(tenantId, clientId, clientSecret, options), scopes);

                // _cuenta is a mailbox address or user id. The path becomes
                // "{cuenta}/calendar/calendarView/?", and the query string is added next.
                _cuenta = _cuenta + "/calendar/calendarView/?";
                // Only the date part is used and padded by hand. Month 3, day 5 become "-03-05",
                // so the end bound is that day at 23:59:59Z and the start bound is FechaInicio's
                // day at 00:00:00Z. Both bounds are UTC days, not local days.
                string endDate = "endDateTime=" + FechaFin.Year.ToString() + "-" + FechaFin.Month.ToString().PadLeft(2, '0') + "-" + FechaFin.Day.ToString().PadLeft(2, '0') + "T23:59:59Z";
                string startDate = "startDateTime=" + FechaInicio.Year.ToString() + "-" + FechaInicio.Month.ToString().PadLeft(2, '0') + "-" + FechaInicio.Day.ToString().PadLeft(2, '0') + "T00:00:00Z";
                string parametros = _cuenta + endDate + "&" + startDate;
                // The users collection builder is used only to put the hand-built path under the
                // users segment. The reply is read as generic items whose event fields sit in
                // AdditionalData.
                var eventos = await new GraphServiceUsersCollectionRequestBuilder(graphClient.Users.AppendSegmentToRequestUrl(parametros), graphClient)
                 .Request().GetAsync();
                var pagina = eventos;
                // Every later page is fetched and its items are appended to the first page's
                // CurrentPage, so the loop below walks one list that holds all events.
                while (pagina.NextPageRequest != null)
                {
                    pagina = await pagina.NextPageRequest.GetAsync();
                    foreach (var evento in pagina.CurrentPage) eventos.CurrentPage.Add(evento);
                }

                for (var conta = 0; conta < eventos.CurrentPage.Count; conta++)
                {
                    var reserva = eventos.CurrentPage[conta];
                    ReservasDTO newReserva = new ReservasDTO();
                    // start and end are raw JSON objects holding dateTime and timeZone, and they
                    // are deserialized into HoraReservaDTO.
                    var StartTime = reserva.AdditionalData["start"].ToString();
                    var EndTime = reserva.AdditionalData["end"].ToString();

                    HoraReservaDTO timeStart = JsonSerializer.Deserialize<HoraReservaDTO>(StartTime);
                    HoraReservaDTO timeEnd = JsonSerializer.Deserialize<HoraReservaDTO>(EndTime);

                    // Only the start's zone is checked, and the end is assumed to share it. UTC
                    // values are converted to the server's local time; values in any other zone
                    // are kept as given.
                    if (timeStart.timeZone == "UTC")
                    {
                        timeStart.dateTime = timeStart.dateTime.ToLocalTime();
                        timeEnd.dateTime = timeEnd.dateTime.ToLocalTime();
                    }
                    // DateTime.ToString uses the current culture, so the text format of Hora_Ini
                    // and Hora_Fin follows the server's regional settings.
                    newReserva.Hora_Ini = timeStart.dateTime.ToString();
                    newReserva.Hora_Fin = timeEnd.dateTime.ToString();
                    // The organizer is read from its raw JSON. An event with no organizer address
                    // throws here, and the catch returns the rows collected so far.
                    OrganizadorDTO organizador = JsonSerializer.Deserialize<OrganizadorDTO>(reserva.AdditionalData["organizer"].ToString());
                    newReserva.Email_Solicitante = organizador.emailAddress.Address;
                    newReserva.IdReserva = reserva.Id;
                    // Checks the serialized location JSON for an empty displayName. Events whose
                    // location has no name, which are usually not room bookings, are dropped.
                    if (reserva.AdditionalData["location"].ToString().Contains("displayName\":\"\",\"") == false)
                    {
                        reservas.Add(newReserva);
                    }



                }

                return reservas;
            }
            catch (Exception e)
            {
                AppendLog("Reservas Calendario entre 2 salas: " + e.Message);
                AppendLog("Reservas Calendario entre 2 salas: " + e.StackTrace);
                if (e.InnerException != null) { AppendLog("Reservas Calendario entre 2 salas: " + e.InnerException.StackTrace); }
                // Returns the partial list rather than throwing, so callers can't tell a failure
                // from a calendar with fewer events except through the log.
                return reservas;
            }
        }
        

        /// <summary>
        /// Same steps as ReservasCalendarioEntreDosFechas, but for a single day. Both bounds come
        /// from calendario, from 00:00:00Z to 23:59:59Z of its date. It also logs the account on
        /// entry.
        /// </summary>
        public async Task<List<ReservasDTO>> ReservasCalendario(DateTime calendario, 
            string _cuenta)
        {


            AppendLog(" Info: ReservasCalendario con cuenta:" + _cuenta);

            List<ReservasDTO> reservas = new List<ReservasDTO>();
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                GraphServiceClient graphClient = new GraphServiceClient(new ClientSecretCredential(tenantId, clientId, clientSecret, options), scopes);

                _cuenta = _cuenta + "/calendar/calendarView/?";

                // End and start share the same date, so the window covers exactly one UTC day.
                string endDate = "endDateTime=" + calendario.Year.ToString() + "-" + calendario.Month.ToString().PadLeft(2, '0') + "-" + calendario.Day.ToString().PadLeft(2, '0') + "T23:59:59Z";
                string startDate = "startDateTime=" + calendario.Year.ToString() + "-" + calendario.Month.ToString().PadLeft(2, '0') + "-" + calendario.Day.ToString().PadLeft(2, '0') + "T00:00:00Z";
                string parametros = _cuenta + endDate + "&" + startDate;
                var eventos = await new GraphServiceUsersCollectionRequestBuilder(graphClient.Users.AppendSegmentToRequestUrl(parametros), graphClient)
                 .Request().GetAsync();
                var pagina = eventos;
                while (pagina.NextPageRequest != null)
                {
                    pagina = await pagina.NextPageRequest.GetAsync();
                    foreach (var evento in pagina.CurrentPage) eventos.CurrentPage.Add(evento);
                }

                for (var conta = 0; conta < eventos.CurrentPage.Count; conta++)
                {
                    var reserva = eventos.CurrentPage[conta];
                    ReservasDTO newReserva = new ReservasDTO();
                    var StartTime = reserva.AdditionalData["start"].ToString();
                    var EndTime = reserva.AdditionalData["end"].ToString();

                    HoraReservaDTO timeStart = JsonSerializer.Deserialize<HoraReservaDTO>(StartTime);
                    HoraReservaDTO timeEnd = JsonSerializer.Deserialize<HoraReservaDTO>(EndTime);

                    if (timeStart.timeZone == "UTC")
                    {
                        timeStart.dateTime = timeStart.dateTime.ToLocalTime();
                        timeEnd.dateTime = timeEnd.dateTime.ToLocalTime();
                    }
                    newReserva.Hora_Ini = timeStart.dateTime.ToString();
                    newReserva.Hora_Fin = timeEnd.dateTime.ToString();
                    OrganizadorDTO organizador = JsonSerializer.Deserialize<OrganizadorDTO>(reserva.AdditionalData["organizer"].ToString());
                    newReserva.Email_Solicitante = organizador.emailAddress.Address;
                    newReserva.IdReserva = reserva.Id;

                    if (reserva.AdditionalData["location"].ToString().Contains("displayName\":\"\",\"") == false)
                    {
                        reservas.Add(newReserva);
                    }
                }

                return reservas;
            }
            catch (Exception e)
            {
                AppendLog("Cuenta :" + _cuenta + " " + e.Message);
                AppendLog("Cuenta :" + _cuenta + " " + e.StackTrace);
                if (e.InnerException != null) { AppendLog("Cuenta :" + _cuenta + " " + e.InnerException.StackTrace); }
                return reservas;
            }
        }

        /// <summary>
        /// Creates an event in the requester's own calendar, or updates the one with IdEvent, and
        /// invites the room as an attendee. Start, end, location, attendees and optional recurrence
        /// come from the reservation DTO. It returns 0 on success; any failure is logged and
        /// rethrown.
        /// </summary>
        public async Task<int> SolicitarReservaSala(string NOMBRE_SALA, string EMAIL_SALA, List<AsistenteDTO> asistentes, ReservasDTO reserva, string IdEvent)
        {
            AppendLog(" Info: SolicitarReservaSala. Nombre sala:" + NOMBRE_SALA + ". EMAIL_SALA:" + EMAIL_SALA + ". IdEvent:" + IdEvent);
            try
            {

                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                var clientSecretCredential = new ClientSecretCredential(
                    tenantId, clientId, clientSecret, options);

                GraphServiceClient graphClient = new GraphServiceClient(clientSecretCredential, scopes);


                // The requester is found by user principal name, and the event is written to that
                // user's calendar. When no user matches, AUsers[0] throws, and the error is logged
                // and rethrown.
                var filter = "UserPrincipalName eq '" + reserva.Email_Solicitante?.Replace("'", "''") + "'";
                var AUsers = await graphClient.Users
                    .Request()
                    .Filter(filter)
                    .GetAsync();

                string currUserId = AUsers[0].Id;

                StringBuilder descripcion = new StringBuilder();
                Microsoft.Graph.Event evento = new Microsoft.Graph.Event();
                evento.Subject = reserva.Descripcion;
                evento.Body = new ItemBody();
                evento.Body.ContentType = BodyType.Html;
                // When ObservacionesOculta has text it becomes the whole body as given, inside a
                // div. Otherwise a summary is built from the room, description, requester, room
                // email and login, each HTML-encoded.
                if (reserva.ObservacionesOculta != "" & reserva.ObservacionesOculta != null)
                {
                    descripcion.Append("<div> " + reserva.ObservacionesOculta + "</div>");
                }
                else
                {
                    descripcion.Append("<div>Reserva de sala: " + WebUtility.HtmlEncode(NOMBRE_SALA) + "</div>");
                    descripcion.Append("<div>Descripción de la reserva: " + WebUtility.HtmlEncode(reserva.Observaciones) + "</div>");
                    descripcion.Append("<div>Solicitante:" + WebUtility.HtmlEncode(reserva.Solicitante) + "</div>");
                    descripcion.Append("<div>Email-Sala: " + WebUtility.HtmlEncode(EMAIL_SALA) + "</div>");
                    descripcion.Append("<div>Usuario Pc Sala: " + WebUtility.HtmlEncode(reserva.LoginCuenta) + "</div>");
                }

                // Min_Ini is parsed with the server's current culture. The result is shown in the
                // Spanish full date/time pattern, which is only added to the generated summary.
                var dateFormat = "F"; // Full date time format
                System.Globalization.CultureInfo miCultura = System.Globalization.CultureInfo.GetCultureInfo("es-ES");
                var fechaInicio = DateTime.Parse(reserva.Min_Ini);

                string fechaReserva = fechaInicio.ToString(dateFormat, miCultura);
                if (reserva.ObservacionesOculta != "" & reserva.ObservacionesOculta != null)
                {

                }
                else
                {
                    descripcion.Append("<div>Fecha/Hora reserva:" + fechaReserva + "</div>");
                    descripcion.Append("<div>&nbsp;</div>");
                    descripcion.Append("<div STYLE='color:red'>*** ESTE MENSAJE HA SIDO ENVIADO POR UN PROCESO DEL SISTEMA. POR FAVOR NO CONTESTE A ESTE MENSAJE</div>");
                }

                // An empty IdEvent means create. Any other value, null included, means update: the
                // body built above is dropped and the body already stored on the event is sent
                // again.
                if (IdEvent == "")
                {
                    evento.Body.Content = descripcion.ToString();
                }
                else
                {
                    string body = await RecuperarBody365(IdEvent, reserva.Email_Solicitante);
                    evento.Body.Content = body;
                }


                // Min_Ini is passed through unchanged as the start. Graph reads it in the
                // ZonaHoraria time zone, so it must be a local date-time without an offset.
                evento.Start = new DateTimeTimeZone();
                evento.Start.DateTime = reserva.Min_Ini;
                evento.Start.TimeZone = ZonaHoraria;
                evento.End = new DateTimeTimeZone();

                // The end reuses the first 11 characters of Min_Ini, the date and its "T", and
                // appends Hora_Fin. "YYYY-MM-DDT09:00:00" with Hora_Fin "10:30:00" gives
                // "YYYY-MM-DDT10:30:00". A booking therefore always ends on its start day, and a
                // Min_Ini shorter than 11 characters throws.
                evento.End.DateTime = reserva.Min_Ini.Substring(0, 11) + reserva.Hora_Fin;
                evento.End.TimeZone = ZonaHoraria;
                evento.Location = new Location();
                string nombreUbicacion = NOMBRE_SALA;

                // For online meetings the location name becomes the Teams prefix, "; " and the
                // room name, which RecuperarReserva365 strips back off when reading.
                if (reserva.isOnlineMeeting==true)
                {
                    nombreUbicacion = _TEAMSMEETING + "; " + NOMBRE_SALA;
                    evento.IsOnlineMeeting = true;
                }
                evento.Location.DisplayName = nombreUbicacion;

                evento.Location.LocationEmailAddress = EMAIL_SALA;

                // The room is always the first attendee and has no type set. The readback
                // identifies it by its display name and leaves it out of the attendee list.
                List<Attendee> asistentesEvento = new List<Attendee>(); //lista asistentes
                EmailAddress address = new EmailAddress()
                {
                    Address = EMAIL_SALA,
                    Name = NOMBRE_SALA
                };
                Attendee resource = new Attendee()
                {
                    EmailAddress = address
                };
                asistentesEvento.Add(resource);

                foreach (var asis in asistentes)
                {
                    var direccionAsistente = new EmailAddress
                    {
                        Address = asis.EMAIL_ASISTENTE,
                        Name = asis.NOMBRE_ASISTENTE
                    };
                    var asistente = new Attendee
                    {
                        EmailAddress = direccionAsistente,
                    };
                    // Only "REQUIRED" and "OPTIONAL" set a type. Any other value, or null, leaves
                    // Type unset, so Graph's default is used.
                    if (asis.TIPO != null)
                    {
                        switch (asis.TIPO)
                        {
                            case "REQUIRED":
                                asistente.Type = AttendeeType.Required;
                                break;
                            case "OPTIONAL":
                                asistente.Type = AttendeeType.Optional;
                                break;
                            default:
                                break;
                        }

                    }
                    asistentesEvento.Add(asistente);
                }

                evento.Attendees = asistentesEvento;

                // Lets invitees propose another time instead of only accepting or declining.
                evento.AllowNewTimeProposals = true;


                PatternedRecurrence patron = new PatternedRecurrence();
                RecurrencePattern _recurrencia = new RecurrencePattern();
                if (reserva.patronRecurrencia != null)
                {
                    // D, S and M map to daily, weekly and absolute monthly. Any other letter
                    // leaves Type unset, and the request then carries a pattern without a type.
                    switch (reserva.patronRecurrencia.tipo)
                    {
                        case "D":
                            _recurrencia.Type = RecurrencePatternType.Daily;
                            break;
                        case "S":
                            _recurrencia.Type = RecurrencePatternType.Weekly;
                            break;
                        case "M":
                            _recurrencia.Type = RecurrencePatternType.AbsoluteMonthly;
                            break;
                    }
                    // 0 means no day of month was chosen, so DayOfMonth is sent only for a real
                    // day.
                    if (reserva.patronRecurrencia.DiaMes != 0)
                    {
                        _recurrencia.DayOfMonth = reserva.patronRecurrencia.DiaMes;
                    }

                    _recurrencia.Interval = reserva.patronRecurrencia.interval;
                    patron.Pattern = _recurrencia;
                    RecurrenceRange rango = new RecurrenceRange();
                    // The range starts on the date part of Min_Ini, parsed with the current
                    // culture. Its type is Numbered, so it ends after numeroRepeticiones
                    // occurrences and needs no end date.
                    var desdeFecha = DateTime.Parse(reserva.Min_Ini);

                    Date desde = new Date(desdeFecha.Year, desdeFecha.Month, desdeFecha.Day);
                    rango.StartDate = desde;
                    rango.Type = RecurrenceRangeType.Numbered;
                    rango.RecurrenceTimeZone = ZonaHoraria;
                    rango.NumberOfOccurrences = reserva.patronRecurrencia.numeroRepeticiones;

                    if (reserva.patronRecurrencia.daysOfWeek != null)
                    {
                        List<DayOfWeek> dias = new List<DayOfWeek>();
                        for (int pasaDias = 0; pasaDias < reserva.patronRecurrencia.daysOfWeek.Count; pasaDias++)
                        {
                            // Only these English names are mapped and anything else is skipped.
                            // Thursday is matched by the spelling "Thrusday", the same spelling
                            // RecuperarReserva365 writes, so a reservation read back and saved
                            // again keeps its Thursday.
                            switch (reserva.patronRecurrencia.daysOfWeek[pasaDias])
                            {
                                case "Monday":
                                    dias.Add(DayOfWeek.Monday);
                                    break;
                                case "Tuesday":
                                    dias.Add(DayOfWeek.Tuesday);
                                    break;
                                case "Wednesday":
                                    dias.Add(DayOfWeek.Wednesday);
                                    break;
                                case "Thrusday":
                                    dias.Add(DayOfWeek.Thursday);
                                    break;
                                case "Friday":
                                    dias.Add(DayOfWeek.Friday);
                                    break;
                                case "Saturday":
                                    dias.Add(DayOfWeek.Saturday);
                                    break;
                                case "Sunday":
                                    dias.Add(DayOfWeek.Sunday);
                                    break;
                                default:
                                    break;
                            }
                        }

                        _recurrencia.DaysOfWeek = dias;
                    }
                    patron.Range = rango;
                    // Recurrence is attached only for more than one occurrence. With 1, 0 or no
                    // count, the event is a single occurrence even when a pattern was supplied.
                    if (patron.Range.NumberOfOccurrences > 1)
                    {
                        evento.Recurrence = patron;
                    }

                }

                if (IdEvent == "")
                {
                    // The event is created in the requester's calendar, and Graph sends the
                    // invitation to the room and the attendees from there.
                    await graphClient.Users[currUserId].Calendar.Events
                    .Request()
                    .AddAsync(evento);
                    AppendLog("Reserva solicitada por:" + reserva.Email_Solicitante);

                    AppendLog("EMAIL_SALA" + EMAIL_SALA);
                    AppendLog("NOMBRE_SALA" + NOMBRE_SALA);
                }
                else
                {
                    // The update replaces the listed fields of the existing event, keyed by
                    // IdEvent in the requester's default calendar.
                    await graphClient.Users[currUserId].Calendar.Events[IdEvent]
                   .Request()
                   .UpdateAsync(evento);
                    AppendLog("Reserva actualizada");
                }

                return 0;
            }
            catch (Exception e)
            {
                AppendLog("Nombre Sala:" + NOMBRE_SALA + "EMAIL_SALA:" + EMAIL_SALA + e.Message);
                AppendLog("Nombre Sala:" + NOMBRE_SALA + "EMAIL_SALA:" + EMAIL_SALA + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Nombre Sala:" + NOMBRE_SALA + "EMAIL_SALA:" + EMAIL_SALA + e.InnerException.StackTrace);
                }
                // Unlike the listing methods, this rethrows after logging, so the caller must
                // handle failures.
                throw;
            }
        }

        /// <summary>
        /// Turns one page of calendar events into ReservasDTO rows appended to reservasDTO. Only
        /// events organized by filtroEmailUsuario are kept, so meetings the user was just invited
        /// to are skipped.
        /// </summary>
        private async Task AgregarReservas365(List<ReservasDTO> reservasDTO, ICalendarEventsCollectionPage eventos, string filtroEmailUsuario)
        {

            AppendLog(" Info: AgregarReservas365 del usuario :" + filtroEmailUsuario);
            var totalEventos = eventos.Count;
            if (totalEventos > 0)
            {

                for (int conta = 0; conta < totalEventos; conta++)
                {
                    var evento = eventos[conta];
                    // Case-insensitive comparison, because the stored organizer address and the
                    // given email may differ in letter case.
                    if (evento.Organizer.EmailAddress.Address.ToString().Equals(filtroEmailUsuario, StringComparison.OrdinalIgnoreCase))
                    {
                        ReservasDTO reserv = new ReservasDTO();
                        // The Graph date-time text is parsed with the current culture and then
                        // converted to local time as if it were UTC. Parse gives an unspecified
                        // kind, which ToLocalTime treats as UTC.
                        DateTime fechaIni = DateTime.Parse(evento.Start.DateTime.ToString()).ToLocalTime();
                        DateTime FechaEnd = DateTime.Parse(evento.End.DateTime.ToString()).ToLocalTime();


                        reserv.Email_Solicitante = filtroEmailUsuario;
                        reserv.IdEvento = evento.Id;
                        reserv.Año = fechaIni.Year;
                        reserv.Fecha = fechaIni.ToShortDateString();
                        reserv.HoraInicio = fechaIni.TimeOfDay;

                        reserv.HoraFin = FechaEnd.TimeOfDay;
                        reserv.Descripcion = evento.Subject;
                        // Country, building and state are fixed placeholders; only the event
                        // fields above come from Graph.
                        reserv.Pais = "-";
                        reserv.Edificio = "-";
                        reserv.DescSala = evento.Location.DisplayName;
                        reserv.NombreSala = evento.Location.DisplayName;
                        // The location name gets the Teams prefix only when SolicitarReservaSala
                        // created an online meeting, so it marks the row as online.
                        if (evento.Location.DisplayName.Contains(_TEAMSMEETING))
                        {
                            reserv.isOnlineMeeting = true;
                        }
                        reserv.Estado = "-";
                        reserv.idPais = 1;
                        reserv.IdReserva = evento.Id;
                        reserv.idRepeticion = 0;


                        reservasDTO.Add(reserv);
                    }
                }

            }
        }

        /// <summary>
        /// Deletes an event from a user's calendar, finding the user by user principal name first.
        /// When no user matches it does nothing and does not throw. Graph errors are logged and
        /// rethrown.
        /// </summary>
        public async Task DeleteEvent365(string idEvent, string filtroEmailUsuario)
        {
            AppendLog(" Info: DeleteEvent365. idEvent:" + idEvent + "FiltroMailUsuario:" + filtroEmailUsuario);
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;

                string filtroBusquedaUsuario = "UserPrincipalName eq '" + filtroEmailUsuario?.Replace("'", "''") + "'";
            
 
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                var clientSecretCredential = new ClientSecretCredential(
                    tenantId, clientId, clientSecret, options);

                GraphServiceClient graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                var users = await graphClient.Users
                                .Request()
                                .Filter(filtroBusquedaUsuario)
                                .GetAsync();

                Console.WriteLine("USuario:" + filtroEmailUsuario + " encontrado");
                if (users.Count > 0)
                {
                    string currUserId = users[0].Id;
                    // Uses the user's events collection by id, which holds the event created in
                    // the default calendar by SolicitarReservaSala.
                    await graphClient.Users[currUserId].Events[idEvent]
                    .Request()
                    .DeleteAsync();
                }
            }
            catch (Exception e)
            {
                AppendLog("Mail Usuario:" + filtroEmailUsuario + e.Message);
                AppendLog("Mail Usuario:" + filtroEmailUsuario + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Mail Usuario:" + filtroEmailUsuario + e.InnerException.StackTrace);
                }
                throw;
            }
        }
        /// <summary>
        /// Returns the HTML body stored on a user's event. It is empty when no user matches, and
        /// errors are logged and rethrown. SolicitarReservaSala uses it to keep an existing event's
        /// body when updating.
        /// </summary>
        private async Task<string> RecuperarBody365(string ID, string filtroEmailUsuario)
        {
            string _body = "";
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                var clientSecretCredential = new ClientSecretCredential(
                    tenantId, clientId, clientSecret, options);

                GraphServiceClient graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                /*****Recupera el cuerpo del evento del usuario*****/
                var filter = "UserPrincipalName eq '" + filtroEmailUsuario?.Replace("'", "''") + "'";
                var users = await graphClient.Users
                    .Request()
                    .Filter(filter)
                    .GetAsync();

                if (users.Count > 0)
                {
                    string currUserId = users[0].Id;

                    var eventSharon = await graphClient.Users[currUserId].Events[ID]
                        .Request()
                        .GetAsync();
                    if (eventSharon != null)
                    {
                        _body = eventSharon.Body.Content.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                AppendLog("Mail Usuario:" + filtroEmailUsuario + e.Message);
                AppendLog("Mail Usuario:" + filtroEmailUsuario + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Mail Usuario:" + filtroEmailUsuario + e.InnerException.StackTrace);
                }
                throw;
            }

            return _body;
        }
        /// <summary>
        /// Reads one of a user's events and rebuilds the ReservasDTO that SolicitarReservaSala
        /// would have written: times, room, Teams flag, attendees without the room, and recurrence
        /// with its computed last date. Errors are logged and the DTO filled so far is returned.
        /// </summary>
        public async Task<ReservasDTO> RecuperarReserva365(string ID, string filtroEmailUsuario)
        {

            ReservasDTO newReserva = new ReservasDTO();

            AppendLog(" Info: RecuperarReserva365. ID:" + ID + ". filtroEmailUsuario:" + filtroEmailUsuario);
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;
                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                var clientSecretCredential = new ClientSecretCredential(
                    tenantId, clientId, clientSecret, options);

                GraphServiceClient graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                /*****Recupera la reserva365 del usuario*****/
                var filter = "UserPrincipalName eq '" + filtroEmailUsuario?.Replace("'", "''") + "'";
                var users = await graphClient.Users
                    .Request()
                    .Filter(filter)
                    .GetAsync();
                if (users.Count > 0)
                {
                    string currUserId = users[0].Id;

                    var eventSharon = await graphClient.Users[currUserId].Events[ID]
                        .Request()
                        .GetAsync();

                    // As in AgregarReservas365, the times are parsed with the current culture and
                    // treated as UTC when converted to local time.
                    DateTime fechaIni = DateTime.Parse(eventSharon.Start.DateTime.ToString()).ToLocalTime();
                    DateTime FechaEnd = DateTime.Parse(eventSharon.End.DateTime.ToString()).ToLocalTime();

                    newReserva.Email_Solicitante = filtroEmailUsuario;
                    newReserva.IdEvento = eventSharon.Id;
                    newReserva.Año = fechaIni.Year;
                    newReserva.Fecha = fechaIni.ToShortDateString();
                    // FechaFin starts as the end date of the first occurrence. The recurrence
                    // branch below moves it to the last one.
                    newReserva.FechaFin = FechaEnd.ToShortDateString();
                    newReserva.HoraInicio = fechaIni.TimeOfDay;

                    newReserva.HoraFin = FechaEnd.TimeOfDay;
                    newReserva.Descripcion = eventSharon.Subject;
                    newReserva.Pais = "-";
                    newReserva.Edificio = "-";
                    if(eventSharon.Location.DisplayName.Contains(_TEAMSMEETING))
                    {
                        newReserva.isOnlineMeeting = true;
                    }
                    newReserva.DescSala = eventSharon.Location.DisplayName;
                    newReserva.NombreSala = eventSharon.Location.DisplayName;
                    newReserva.Estado = "-";
                    newReserva.idPais = 1;
                    newReserva.IdReserva = eventSharon.Id;


                    // Attendee types are mapped back to the strings SolicitarReservaSala accepts.
                    // RESOURCE is also produced, although the writer ignores it.
                    List<Attendee> asistentes = eventSharon.Attendees.ToList();
                    int cuenta = eventSharon.Attendees.ToList().Count();
                    if (cuenta > 0)
                    {
                        for (int asis = 0; asis < cuenta; asis++)
                        {
                            AsistenteDTO _asistente = new AsistenteDTO();
                            _asistente.EMAIL_ASISTENTE = asistentes[asis].EmailAddress.Address;
                            _asistente.NOMBRE_ASISTENTE = asistentes[asis].EmailAddress.Name;
                            if (asistentes[asis].Type != null)
                            {
                                switch (asistentes[asis].Type)
                                {
                                    case AttendeeType.Optional:
                                        _asistente.TIPO = "OPTIONAL";
                                        break;
                                    case AttendeeType.Required:
                                        _asistente.TIPO = "REQUIRED";
                                        break;
                                    case AttendeeType.Resource:
                                        _asistente.TIPO = "RESOURCE";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The Teams prefix and its semicolon are removed to recover the room
                            // name. "Reunión de Microsoft Teams; Sala A" becomes "Sala A", and the
                            // attendee with that display name, the room, is not listed.
                            string nombreSala = eventSharon.Location.DisplayName;
                            nombreSala = nombreSala.Replace(_TEAMSMEETING+";","").Trim();
                            if (asistentes[asis].EmailAddress.Name != nombreSala)
                            {
                                newReserva.asistentes.Add(_asistente);
                            }


                        }

                    }
                    // Only patterned recurrences with more than one occurrence are mapped, which
                    // matches the rule SolicitarReservaSala uses when writing.
                    if (eventSharon.Recurrence != null && eventSharon.Recurrence.Pattern!=null)
                    {
                        PatternedRecurrence reservaConRepeticion = eventSharon.Recurrence;
                        if (reservaConRepeticion.Range.NumberOfOccurrences > 1)
                        {
                            PatronRecurrenciaDTO _patron = new PatronRecurrenciaDTO();
                            newReserva.patronRecurrencia = _patron;
                            _patron.numeroRepeticiones = reservaConRepeticion.Range.NumberOfOccurrences.Value;
                            _patron.interval = reservaConRepeticion.Pattern.Interval.Value;
                            _patron.daysOfWeek = new List<string>();
                            // Value is read without a null check, so a pattern with no day of
                            // month throws. The outer catch then returns the DTO without
                            // recurrence data and without Observaciones.
                            _patron.DiaMes = reservaConRepeticion.Pattern.DayOfMonth.Value;
                            if (reservaConRepeticion.Pattern.Type != null)
                            {
                                switch (reservaConRepeticion.Pattern.Type)
                                {
                                    case RecurrencePatternType.Daily:
                                        _patron.tipo = "D";
                                        break;
                                    case RecurrencePatternType.Weekly:
                                        _patron.tipo = "S";
                                        break;
                                    case RecurrencePatternType.AbsoluteMonthly:
                                        _patron.tipo = "M";
                                        break;
                                    default:
                                        _patron.tipo = "D";
                                        break;
                                }
                            }
                            else
                            {
                                _patron.tipo = "D";
                            }
                            // For daily series the last end date is the first end plus (count − 1)
                            // × interval days. With 5 occurrences every 2 days, that is 8 days
                            // after the first end.
                            if (reservaConRepeticion.Pattern.Type == RecurrencePatternType.Daily)
                            {
                                FechaEnd = FechaEnd.AddDays((_patron.numeroRepeticiones - 1) * _patron.interval);
                                newReserva.FechaFin = FechaEnd.ToShortDateString();
                            }
                            // Weekly and monthly series need a walk over the calendar, which
                            // CalculaFechaFin does. It overwrites FechaFin and works from the date
                            // held in newReserva.Fecha.
                            if (reservaConRepeticion.Pattern.Type == RecurrencePatternType.Weekly)
                            {
                                CalculaFechaFin(eventSharon, newReserva);
                            }
                            if (reservaConRepeticion.Pattern.Type == RecurrencePatternType.AbsoluteMonthly) 
                            {
                                CalculaFechaFin(eventSharon, newReserva);
                            }
                            // Day names are added in Monday-to-Sunday order, with Thursday spelled
                            // "Thrusday" to match the writer's lookup.
                            if (reservaConRepeticion.Pattern.DaysOfWeek != null)
                            {
                                var days = reservaConRepeticion.Pattern.DaysOfWeek.ToList();
                                if (days.Contains(DayOfWeek.Monday)) { _patron.daysOfWeek.Add("Monday"); }
                                if (days.Contains(DayOfWeek.Tuesday)) { _patron.daysOfWeek.Add("Tuesday"); }
                                if (days.Contains(DayOfWeek.Wednesday)) { _patron.daysOfWeek.Add("Wednesday"); }
                                if (days.Contains(DayOfWeek.Thursday)) { _patron.daysOfWeek.Add("Thrusday"); }
                                if (days.Contains(DayOfWeek.Friday)) { _patron.daysOfWeek.Add("Friday"); }
                                if (days.Contains(DayOfWeek.Saturday)) { _patron.daysOfWeek.Add("Saturday"); }
                                if (days.Contains(DayOfWeek.Sunday)) { _patron.daysOfWeek.Add("Sunday"); }
                            }
                            newReserva.Recurrencia = true;
                            newReserva.patronRecurrencia = _patron;
                        }
                    }

                    // Observaciones takes the subject, so saving the reservation again through
                    // SolicitarReservaSala builds a body that repeats it.
                    newReserva.Observaciones = eventSharon.Subject;
                    newReserva.idRepeticion = 0;
                }

                return newReserva;
            }
            catch (Exception e)
            {
                AppendLog("Email Usuario:" + filtroEmailUsuario + e.Message);
                AppendLog("Email Usuario:" + filtroEmailUsuario + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Email Usuario:" + filtroEmailUsuario + e.InnerException.StackTrace);
                }
                return newReserva;
            }
        }

        /// <summary>
        /// Sets reserva.FechaFin to the date of the last occurrence of a weekly or absolute-monthly
        /// series, by stepping through dates from reserva.Fecha and counting occurrences. Failures
        /// are logged and rethrown as a new exception that carries only the message.
        /// </summary>
        private void CalculaFechaFin(Microsoft.Graph.Event evento, ReservasDTO reserva)
        {

            // reserva.Fecha was written with ToShortDateString, and parsing it back with the same
            // current culture restores that date at midnight.
            DateTime inicio = DateTime.Parse(reserva.Fecha);

            var reservaConRepeticion = evento.Recurrence;

            try
            {
                DateTime? FechaFinConRepeticion = inicio;
                
                int interval = reservaConRepeticion.Pattern.Interval.Value;
                int numeroOcurrencias = reservaConRepeticion.Range.NumberOfOccurrences.Value;
                // Every Value read throws when its property is null, for example Month on a weekly
                // series. The catch below then rethrows, so a null in any of these four stops the
                // calculation, even when the chosen branch would not use it.
                var month = reservaConRepeticion.Pattern.Month.Value;
                var primerDiaSemana = reservaConRepeticion.Pattern.FirstDayOfWeek.Value;

                var index = reservaConRepeticion.Pattern.DayOfMonth.Value;

                var encontradoDay = false;
                
                // For the two supported types this placeholder is always replaced by a branch
                // below.
                FechaFinConRepeticion = new DateTime(FechaFinConRepeticion.Value.Year, FechaFinConRepeticion.Value.Month, 1);

                DateTime? FechaEncontrada=null;
                // vuelta cycles from 1 to interval, and only months where it is 1 count. With 3
                // occurrences every 2 months, months 0, 2 and 4 count, and the result is the start
                // date plus 4 months. The loop adds one more month after the last match, but
                // FechaFinConRepeticion keeps the matched month.
                if (reservaConRepeticion.Pattern.Type == RecurrencePatternType.AbsoluteMonthly)
                {
                    bool cumplido = false;
                    DateTime FechaQueSeProcesa = DateTime.Parse(reserva.Fecha);
                    var vuelta = 1;
                    int _numeroOcurrencias = 0;
                    while(!cumplido)
                    {

                        if (vuelta == 1)
                        {
                            FechaFinConRepeticion = FechaQueSeProcesa;
                            _numeroOcurrencias++;
                        }
                        vuelta++;
                        if (vuelta > interval) { vuelta = 1; }
                        if (_numeroOcurrencias >= numeroOcurrencias) { cumplido = true; }
                        FechaQueSeProcesa = FechaQueSeProcesa.AddMonths(1);
                    }

                }
                if (reservaConRepeticion.Pattern.Type == RecurrencePatternType.Weekly)
                {
                    // Walks forward one day at a time from the start date, counting days whose
                    // weekday is in the pattern, until the required number of occurrences is
                    // reached. The date where the count is reached is the result.
                    DateTime FechaQueSeProcesa = DateTime.Parse(reserva.Fecha);
                    bool cumplido = false;
                    var _numeroOcurrencias = 0;
                    List<int> diasPatron = new List<int>();
                    var days = reservaConRepeticion.Pattern.DaysOfWeek.ToList();
                    for (int con = 0; con < reservaConRepeticion.Pattern.DaysOfWeek.ToList().Count(); con++)
                    {
                        var dia = days[con];
                        // The Graph day enum is stored as an int and later compared with
                        // System.DateTime.DayOfWeek. This depends on both enums giving the same
                        // number for the same day.
                        diasPatron.Add((int)dia);
                    }
                    var max = diasPatron.Max();

                    var vueltas = 1;
                    var dias = 1;
                    while (!cumplido)
                    {

                        int diaSemana = (int)FechaQueSeProcesa.DayOfWeek;
                        // With 3 occurrences on Monday and Wednesday and interval 1, starting on a
                        // Monday, the walk counts Monday, Wednesday and the next Monday, and stops
                        // on that Monday.
                        if (diasPatron.Contains(diaSemana)==true && vueltas==1)
                        {
                            _numeroOcurrencias++;
                        }
                        // The check runs before advancing, so the loop stops on the matching day
                        // itself and never moves past it.
                        if (_numeroOcurrencias >= numeroOcurrencias)
                        {
                            cumplido = true;
                            break;
                        }
                        FechaQueSeProcesa = FechaQueSeProcesa.AddDays(1);
                        dias++;
                        // Weeks are 7-day blocks counted from the start date, not calendar weeks.
                        // With interval 2, every second block is skipped: its days are walked but
                        // not counted.
                        if (dias == 8)
                        {
                            dias = 1;
                            vueltas++;
                            if (vueltas > interval) { vueltas= 1; }
                        }

                    }
                    FechaFinConRepeticion = FechaQueSeProcesa;
                }

                if (!encontradoDay)
                {
                    // FechaFinConRepeticion.ToString writes date and time in the current culture.
                    // It can therefore differ in format from the short dates used elsewhere in the
                    // DTO.
                    reserva.FechaFin = FechaFinConRepeticion.ToString();
                    if (FechaEncontrada.HasValue)
                    {
                        reserva.Fecha = FechaEncontrada.Value.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                AppendLog("Calcula día mensual:" + e.Message);
                AppendLog("Calcula día mensual:" + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("Calcula día mensual:" + e.InnerException.StackTrace);
                }

                throw new Exception(e.Message);
            }
        }

        

        /// <summary>
        /// Lists the user's own upcoming reservations, meaning events they organized whose start is
        /// after the end of yesterday in UTC. Errors don't throw; the message and stack traces go
        /// into Mensaje, and the list holds whatever was read before the failure.
        /// </summary>
        public async Task<SolicitudReservasDTO> Listar_MisReservas365(string filtroEmailUsuario)
        {
            AppendLog(" Info: Listar_MisReservas365." + filtroEmailUsuario);

            SolicitudReservasDTO soli = new SolicitudReservasDTO();

            try
            {
                List<ReservasDTO> reservasDTO = new List<ReservasDTO>();
                // The list is attached before any call that could fail, so soli.ReservasDTO is
                // never null when the final log line counts it.
                soli.ReservasDTO = reservasDTO;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;

                var options = new TokenCredentialOptions
                {
                    AuthorityHost = AzureAuthorityHosts.AzurePublicCloud
                };
                var clientSecretCredential = new ClientSecretCredential(
                    tenantId, clientId, clientSecret, options);

                GraphServiceClient graphClient = new GraphServiceClient(clientSecretCredential, scopes);

                var filter = "UserPrincipalName eq '" + filtroEmailUsuario?.Replace("'", "''") + "'";

                var users = await graphClient.Users
                                .Request()
                                .Filter(filter)
                                .GetAsync();
                Console.WriteLine("USuario:" + filtroEmailUsuario + " encontrado");
                if (users.Count > 0)
                {
                    // One UTC day is subtracted and only the date part is kept. The filter then
                    // becomes "start after that day at 23:59", which in practice returns events
                    // from the start of the current UTC day onward.
                    DateTime Fecha = DateTime.UtcNow;
                    Fecha = Fecha.AddDays(-1);
                    Date fecha = new Date(Fecha.Year, Fecha.Month, Fecha.Day);
                    //Hay problemas con las fechas de la api. aqui le normalizo a 23.59
                    string filtroWherePeriodo = "Start/DateTime gt '" + fecha.ToString() + "T23:59:00.0000000'";

                    string currUserId = users[0].Id;
                    var eventos = await graphClient.Users[currUserId].Calendar.Events
                        .Request().Filter(filtroWherePeriodo)
                        .GetAsync();

                    // Each page is filtered and added as it arrives, and NextPageRequest is
                    // followed until Graph reports no further page.
                    await AgregarReservas365(reservasDTO, eventos, filtroEmailUsuario);

                    while (eventos.NextPageRequest != null)
                    {
                        eventos = await eventos.NextPageRequest.GetAsync();
                        await AgregarReservas365(reservasDTO, eventos, filtroEmailUsuario);
                    }

                }
            }
            catch (Exception e)
            {
                AppendLog("Email Usuario:" + filtroEmailUsuario + e.Message);
                AppendLog("Email Usuario:" + filtroEmailUsuario + e.StackTrace);
                if (e.InnerException != null)
                {
                    AppendLog("EmailUsuario:" + filtroEmailUsuario + e.InnerException.StackTrace);
                }
                string cadenaMensajeError = "";
                string mess = e.Message + e.StackTrace;
                Console.WriteLine(mess);
                string cadenaMensajeErrorInnerExcetion = "";
                if (e.InnerException != null)
                {
                    cadenaMensajeErrorInnerExcetion = e.InnerException.Message + e.InnerException.StackTrace;
                    Console.WriteLine(e.InnerException.StackTrace);

                 }
                // Outer message and stack come first, followed by the inner exception's message
                // and stack when there is one, all joined with no separator.
                cadenaMensajeError = mess + cadenaMensajeErrorInnerExcetion;
                soli.Mensaje = cadenaMensajeError;
            }
            AppendLog("Fin listar mis reservas:"+ soli.ReservasDTO.Count.ToString());
            return soli;
        }
    }
}

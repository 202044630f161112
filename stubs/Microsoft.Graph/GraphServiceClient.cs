// Stands in for the Microsoft Graph SDK v4 client, request builders, requests and collection pages: builds the same
// v1.0 URLs and JSON bodies, and hands them to the in-process Office 365 tenant (Inquilino) instead of graph.microsoft.com.
using Azure.Core;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public class GraphServiceClient
    {
        internal const string BaseUrl = "https://graph.microsoft.com/v1.0";
        readonly TokenCredential credencial; // kept, never asked for a token: the tenant is in process
        /// <summary>
        /// The scopes argument is ignored, whereas the SDK passes the scopes to the credential when
        /// it asks for a token.
        /// </summary>
        public GraphServiceClient(TokenCredential tokenCredential, IEnumerable<string> scopes = null) { credencial = tokenCredential; }
        public GraphServiceUsersCollectionRequestBuilder Users => new GraphServiceUsersCollectionRequestBuilder(BaseUrl + "/users", this);
        public GraphServicePlacesCollectionRequestBuilder Places => new GraphServicePlacesCollectionRequestBuilder(BaseUrl + "/places", this);
    }

    public class BaseRequestBuilder
    {
        internal readonly string url;
        internal readonly GraphServiceClient cliente;
        public BaseRequestBuilder(string requestUrl, GraphServiceClient client) { url = requestUrl; cliente = client; }
        public string AppendSegmentToRequestUrl(string urlSegment) => url + "/" + urlSegment;
    }
    public class GraphServiceUsersCollectionRequestBuilder : BaseRequestBuilder
    {
        public GraphServiceUsersCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public UserRequestBuilder this[string id] => new UserRequestBuilder(AppendSegmentToRequestUrl(id), cliente);
        public GraphServiceUsersCollectionRequest Request() => new GraphServiceUsersCollectionRequest(url);
    }
    public class GraphServicePlacesCollectionRequestBuilder : BaseRequestBuilder
    {
        public GraphServicePlacesCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public CollectionRequest<Place, CollectionPage<Place>> Request() => new CollectionRequest<Place, CollectionPage<Place>>(url);
    }
    public class UserRequestBuilder : BaseRequestBuilder
    {
        public UserRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public CalendarRequestBuilder Calendar => new CalendarRequestBuilder(AppendSegmentToRequestUrl("calendar"), cliente);
        public CalendarEventsCollectionRequestBuilder Events => new CalendarEventsCollectionRequestBuilder(AppendSegmentToRequestUrl("events"), cliente);
    }
    public class CalendarRequestBuilder : BaseRequestBuilder
    {
        public CalendarRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public CalendarEventsCollectionRequestBuilder Events => new CalendarEventsCollectionRequestBuilder(AppendSegmentToRequestUrl("events"), cliente);
    }
    public class CalendarEventsCollectionRequestBuilder : BaseRequestBuilder
    {
        public CalendarEventsCollectionRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public EventRequestBuilder this[string id] => new EventRequestBuilder(AppendSegmentToRequestUrl(id), cliente);
        public CalendarEventsCollectionRequest Request() => new CalendarEventsCollectionRequest(url);
    }
    public class EventRequestBuilder : BaseRequestBuilder
    {
        public EventRequestBuilder(string requestUrl, GraphServiceClient client) : base(requestUrl, client) { }
        public EventRequest Request() => new EventRequest(url);
    }

    public class BaseRequest
    {
        internal static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
        };
        internal string url;
        internal BaseRequest(string url) { this.url = url; }
        internal async Task<T> Enviar<T>(string metodo, object cuerpo)
        {
            // The tenant answers in process and synchronously, whereas the SDK sends each request
            // over HTTP.
            string respuesta = Inquilino.Atender(metodo, url, cuerpo == null ? null : JsonSerializer.Serialize(cuerpo, cuerpo.GetType(), Opciones));
            return respuesta == null ? default(T) : JsonSerializer.Deserialize<T>(respuesta, Opciones);
        }
    }
    public class CollectionRequest<T, TPagina> : BaseRequest where TPagina : CollectionPage<T>, new()
    {
        internal CollectionRequest(string url) : base(url) { }
        public CollectionRequest<T, TPagina> Filter(string value)
        {
            url += (url.Contains("?") ? "&" : "?") + "$filter=" + Uri.EscapeDataString(value);
            return this;
        }
        public async Task<TPagina> GetAsync()
        {
            var r = await Enviar<Respuesta>("GET", null);
            var pagina = new TPagina { nextLink = r.NextLink };
            pagina.AddRange(r.Value);
            return pagina;
        }
        class Respuesta
        {
            [JsonPropertyName("value")] public List<T> Value { get; set; }
            [JsonPropertyName("@odata.nextLink")] public string NextLink { get; set; }
        }
    }
    public class GraphServiceUsersCollectionRequest : CollectionRequest<User, GraphServiceUsersCollectionPage>
    {
        internal GraphServiceUsersCollectionRequest(string url) : base(url) { }
    }
    public class CalendarEventsCollectionRequest : CollectionRequest<Event, CalendarEventsCollectionPage>
    {
        internal CalendarEventsCollectionRequest(string url) : base(url) { }
        public Task<Event> AddAsync(Event eventToAdd) => Enviar<Event>("POST", eventToAdd);
    }
    public class EventRequest : BaseRequest
    {
        internal EventRequest(string url) : base(url) { }
        public Task<Event> GetAsync() => Enviar<Event>("GET", null);
        public Task<Event> UpdateAsync(Event eventToUpdate) => Enviar<Event>("PATCH", eventToUpdate);
        public Task DeleteAsync() => Enviar<Event>("DELETE", null);
    }

    public class CollectionPage<T> : List<T>
    {
        internal string nextLink;
        public IList<T> CurrentPage => this;
    }
    public interface ICalendarEventsCollectionPage : IList<Event>
    {
        CalendarEventsCollectionRequest NextPageRequest { get; }
    }
    public class GraphServiceUsersCollectionPage : CollectionPage<User>
    {
        public GraphServiceUsersCollectionRequest NextPageRequest => nextLink == null ? null : new GraphServiceUsersCollectionRequest(nextLink);
    }
    public class CalendarEventsCollectionPage : CollectionPage<Event>, ICalendarEventsCollectionPage
    {
        public CalendarEventsCollectionRequest NextPageRequest => nextLink == null ? null : new CalendarEventsCollectionRequest(nextLink);
    }
}

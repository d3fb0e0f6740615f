/*
 * Declares the contracts the application is built on: map services and tile commands, GPS and
 * location engines, XMPP chat, HTTP handlers, configuration and on-screen markers. It holds only
 * interfaces, enums and delegates. Data moves through a publisher and observer pattern. Each
 * publisher implements IPublisher<T> to register observers, and each observer method takes a
 * sender plus one of the namespace's EventArgs classes.
 */
namespace Evvador.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Any cache value must implement this, because ICache&lt;TKey, TValue&gt; constrains TValue to
    /// it. ITile derives from it, so tiles can be stored in such a cache.
    /// </summary>
    public interface ICacheable
    {
        long BytesUsed { get; }
    }

    /// <summary>
    /// Represents a mapping provider (MapQuest, Virtual Earth, etc)
    /// </summary>
    public interface IMappingProvider
    {
        string ID { get; set; }
        string Name { get; set; }
        int TileSize { get; set; }
        string Url { get; set; }
        string Type { get; set; }        
        string Assembly { get; set; }
    }

    /// <summary>
    /// NotSet is 0, the value of an unset field. Default is an alias that shares Map's value 1, so
    /// the next member, Satellite, is 2. ToString on 1 may give either name.
    /// </summary>
    public enum MapType
    {
        NotSet,
        Map,
        Default = Map,
        Satellite,
        Hybrid,
        Radar,
        Topographic
    }

    /// <summary>
    /// Carried by MapChangedEventArgs to map observers as one snapshot of origin, map type and zoom
    /// level.
    /// </summary>
    public interface IMapInfo
    {
        ICoordinate Origin { get; set; }
        MapType MapType { get; set; }
        int ZoomLevel { get; set; }
    }

    /// <summary>
    /// Represents a map service (MapQuest, Virtual Earth, Microsoft Terraserver, etc...)
    /// </summary>
    public interface IMapService
    {
        /// <summary>
        /// Width and height are read-only here; SetMapDimensions is the interface's only member
        /// that takes them.
        /// </summary>
        int MapWidth { get; }
        int MapHeight { get; }
        void SetMapDimensions(int width, int height);
        int TileSize { get; }
        /// <summary>
        /// Shifts a coordinate by pixel in specified bearing
        /// </summary>
        ICoordinate Shift(ICoordinate coord, int zoom, int bearing, int pixelDistance);
        /// <summary>
        /// Returns supplied coordinate after shifting view by specified offset in pixels
        /// </summary>
        ICoordinate Move(ICoordinate coord, int zoom, int x, int y);
        /// <summary>
        /// Metres per pixel at a given latitude
        /// </summary>
        double MetresPerPixel(int zoom, double lat);
        /// <summary>
        /// Distance in pixels from coord1 to coord2 at specified zoom level
        /// Returns array where [0] == x and [1] == y
        /// </summary>
        int[] GetOffsetMeasuredInPixels(ICoordinate coord1, ICoordinate coord2, int zoom);
        ICoordinateRectangle GetBoundingBox(ICoordinate coord, int zoom);
        /// <summary>
        /// Yields tile work as ITileCommand objects: a caller dequeues each one and calls Execute.
        /// Outcomes are reported through each command's TileStarted, TileReady and TileException
        /// events as TileEventArgs.
        /// </summary>
        Queue<ITileCommand> GetTileCommandQueue(ICoordinate coord, int zoom);
        IPosition GetPositionOfCoordinateOnTile(ICoordinate coord, int zoom, int tileX, int tileY);
        int DegreePixels(int zoom);
    }

    public interface IMapSettings
    {
        string MappingProvider { get; set; }
        int StartupZoomLevel { get; set; }
        ICoordinate StartupCoordinate { get; set; }
        int CacheMaxKBytes { get; set; }
        int MarkerRadiusKm { get; set; }
    }

    /// <summary>
    /// TileEventArgs carries a Key of the same type, which gives handlers a value to match against
    /// this read-only Key. Row and column stay settable.
    /// </summary>
    public interface ITileCommand
    {
        event TileEventHandler TileStarted;
        event TileEventHandler TileReady;
        event TileEventHandler TileException;
        void Execute();
        string Key { get; }
        int TileRow { get; set; }
        int TileCol { get; set; }
    }

    public interface ITile : ICacheable
    {
        byte[] Buffer { get; set; }
    }

    public interface ICommand
    {
        void Execute();
        void Redo();
    }

    /// <summary>
    /// Pairs a coordinate with a date. LocationChangedEventArgs, PositionEventArgs and
    /// ITrackable.LastKnownLocation all pass locations in this shape.
    /// </summary>
    public interface ILocation
    {
        ICoordinate Coordinate { get; set; }
        DateTime Date { get; set; }
        bool IsNull { get; }
    }

    /// <summary>
    /// Represents a positional value in decimal degrees
    /// </summary>
    public interface ICoordinate
    {
        /// <summary>
        /// Values are decimal degrees per the summary. IsNull has no setter, so each implementation
        /// decides when a coordinate counts as empty.
        /// </summary>
        double Latitude { get; set; }
        double Longitude { get; set; }
        bool IsNull { get; }
    }

    public interface IPosition
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }

    public interface IAsynchronousHttpHandler
    {
        /// <summary>
        /// Returns a WaitHandle the caller can block on. Results are passed to completeCallback as
        /// a Stream and failures to exceptionCallback, both delegates declared in this namespace.
        /// </summary>
        System.Threading.WaitHandle BeginGetResponse(IHttpRequestInfo requestInfo, CompleteDelegate completeCallback, ExceptionDelegate exceptionCallback);
    }

    public enum ConfigEventType
    {
        Load,
        Save
    }

    /// <summary>
    /// Both methods return System.Security.Cryptography.ICryptoTransform, the type a CryptoStream
    /// wraps to encrypt or decrypt data.
    /// </summary>
    public interface ICryptoProvider
    {
        System.Security.Cryptography.ICryptoTransform CreateEncryptor();
        System.Security.Cryptography.ICryptoTransform CreateDecryptor();
    }

    /// <summary>
    /// Stopped is 0, the default for an unset field. The same enum is reported by
    /// ILocationEngine.DeviceState, StateEventArgs and LocationChangedEventArgs.
    /// </summary>
    public enum GpsDeviceState
    {
        Stopped,
        Connecting,
        Connected
    }

    public interface IGpsSettings
    {
        string DeviceName { get; set; }
        string ComPort { get; set; }
        string BaudRate { get; set; }
        bool Disabled { get; set; }
        bool IsConfigured { get; }
        int CellTowerPollInterval { get; set; }
    }

    public enum HttpMethod
    {
        Get,
        Post,
        Put,
        Delete
    }

    public interface IUserInfo
    {
        string Username { get; set; }
        string Password { get; set; }
    }

    /// <summary>
    /// Describes one HTTP call for both IHttpHandler and IAsynchronousHttpHandler: the target, the
    /// verb, optional credentials, body bytes, headers and connection options.
    /// </summary>
    public interface IHttpRequestInfo
    {
        string Url { get; set; }
        HttpMethod Method { get; set; }
        IUserInfo UserInfo { get; set; }
        byte[] Data { get; set; }
        System.Net.WebHeaderCollection Headers { get; set; }
        bool IsBinary { get; set; }
        int Timeout { get; set; }
        bool KeepAlive { get; set; }
        int Retries { get; set; }

        /// <summary>
        /// Notifies the caller that the WebRequest is retrying
        /// </summary>
        void Retrying();
    }

    /// <summary>
    /// Returns object, so callers cast the result. IHttpHandler.GetResponse&lt;T&gt; takes one of
    /// these and constrains T to a reference type.
    /// </summary>
    public interface IStreamDeserializer
    {
        object Deserialize(Stream stream);
    }

    /// <summary>
    /// Returns results directly, where IAsynchronousHttpHandler uses callbacks. GetResponseStream
    /// gives the raw response stream, while GetResponse&lt;T&gt; takes an IStreamDeserializer and
    /// returns a T.
    /// </summary>
    public interface IHttpHandler
    {
        System.IO.Stream GetResponseStream(IHttpRequestInfo requestInfo);
        T GetResponse<T>(IHttpRequestInfo requestInfo, IStreamDeserializer deserializer) where T : class;
    }
    
    /// <summary>
    /// ILocation, ICoordinate, IAddress, IUserChatSettings and IVersionInfo each declare IsNull
    /// themselves without inheriting this interface. A check against INullable therefore does not
    /// match them.
    /// </summary>
    public interface INullable
    {
        bool IsNull { get; }
    }
    
    /// <summary>
    /// An address is also a spatial entity, so it carries ISpatialEntity's Name and Shape.
    /// FullAddress has no setter and is supplied by the implementation.
    /// </summary>
    public interface IAddress : ISpatialEntity
    {
        string Street { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Country { get; set; }
        string Zip { get; set; }
        string FullAddress { get; }
        bool IsNull { get; }
    }

    /// <summary>
    /// Maps a coordinate to an address. ICellTowerInfoGeocoder goes the other way for cell towers
    /// and produces a coordinate.
    /// </summary>
    public interface IGeocoder
    {
        IAddress CoordinateToAddress(ICoordinate coord);
    }

    /// <summary>
    /// Rectangle, line, circle and point all extend ICoordinateShape, so ISpatialEntity.Shape can
    /// hold any of them.
    /// </summary>
    public interface ICoordinateRectangle : ICoordinateShape
    {
        /// <summary>
        /// Bottommost point of the rectangle
        /// </summary>
        ICoordinate LowerCorner { get; set; }
        /// <summary>
        /// Topmost point of the rectangle
        /// </summary>
        ICoordinate UpperCorner { get; set; }
    }

    public interface ICoordinateLine : ICoordinateShape
    {
        IList<ICoordinate> Points { get; set; }
    }

    public interface ICoordinateCircle : ICoordinateShape
    {
        ICoordinate Center { get; set; }
        double Radius { get; set; }
    }

    public interface ICoordinatePoint : ICoordinateShape
    {
        ICoordinate Coordinate { get; set; }
    }

    /// <summary>
    /// Base for IAddress, IEventEntity and IMoveableEntity: a name plus a shape that places the
    /// entity on the map.
    /// </summary>
    public interface ISpatialEntity
    {
        string Name { get; set; }
        ICoordinateShape Shape { get; set; }
    }
    
    /// <summary>
    /// Duration and Countdown have no setters, so implementations compute them; StartDate and
    /// EndDate are stored.
    /// </summary>
    public interface IEventEntity : ISpatialEntity
    {
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        TimeSpan Duration { get; }
        TimeSpan Countdown { get; }
    }

    public interface IMoveableEntity : ISpatialEntity
    {
        DateTime LastObserved { get; set; }
        TimeSpan TimeSinceLastObserved { get; }
    }
    
    public interface IAuthenticationInfo
    {
        SignatureTypes SignatureType { get; set; }
    }

    /// <summary>
    /// Plaintext is 0 and so is the default. The same value selects the method both in
    /// IAuthenticationInfo and in IHashProvider.ComputeHash.
    /// </summary>
    public enum SignatureTypes
    {
        Plaintext,
        SHA1,
        HMACSHA1
    }

    public interface IHashProvider
    {
        string ComputeHash(SignatureTypes signatureType, byte[] key, string data);
    }

    /// <summary>
    /// Geotags are overlays, so each also exposes an IMarker to paint. Expires is a plain DateTime.
    /// </summary>
    public interface IGeoTag : IOverlay
    {
        string ID { get; set; }
        ICoordinate Coordinate { get; set; }
        string Title { get; set; }
        string Text { get; set; }
        DateTime Expires { get; set; }
    }

    /// <summary>
    /// Reads a whole collection from a StreamReader, where IStreamDeserializer reads one object
    /// from a raw Stream.
    /// </summary>
    public interface ICollectionDeserializer<T>
    {
        IList<T> Deserialize(StreamReader input);
    }

    public interface IVersionInfo
    {
        int Major { get; set; }
        int Minor { get; set; }
        int Build { get; set; }
        int Revision { get; set; }
        string Version { get; }
        string Url { get; set; }
        bool IsNull { get; }
    }

    public interface ITemplateEngine
    {
        string Process(string Message);
    }

    public interface IChatServiceSettings
    {
        string Server { get; set; }
        string ConnectServer { get; set; }
        int Port { get; set; }
        IUserInfo UserInfo { get; set; }
    }

    public interface IUserChatSettings
    {
        string Server { get; set; }
        string Username { get; set; }
        bool IsNull { get; }
    }

    /// <summary>
    /// Type defaults to NotSet (0) until set. The same object is passed to IXmpp.Send and carried
    /// by ChatEventArgs.
    /// </summary>
    public interface IXmppMessageInfo
    {
        string Recipient { get; set; }
        string Body { get; set; }
        XmppMessageType Type { get; set; }
    }

    public enum XmppMessageType
    {
        NotSet,
        Chat,
        GroupChat
    }

    public interface IXmppRosterInfo
    {
        string ID { get; set; }
        string User { get; set; }
        string Server { get; set; }
    }

    /// <summary>
    /// NotSet is 0, which ChatEventArgs.Presence keeps when it is built from a message or a roster
    /// item.
    /// </summary>
    public enum XmppPresenceShow
    {
        NotSet,
        Away,
        Chat,
        DnD,
        Xa
    }

    public enum XmppPresenceType
    {
        NotSet,
        Unavailable,
        Subscribe,
        Subscribed,
        Unsubscribe,
        Unsubscribed,
        Probe,
        Error
    }

    /// <summary>
    /// Passed to IXmpp.SetPresence. Incoming presence arrives instead through XmppPresenceHandler
    /// as two strings.
    /// </summary>
    public interface IXmppPresenceInfo
    {
        XmppPresenceType Type { get; set; }
        XmppPresenceShow Show { get; set; }
        string Status { get; set; }
    }

    /// <summary>
    /// Open and Close are the only lifecycle calls. Events report login, messages, presence, roster
    /// items and exceptions through the delegates at the end of this file, and none of those
    /// delegates passes a sender.
    /// </summary>
    public interface IXmpp
    {
        event XmppLoginHandler OnLogin;
        event XmppMessageHandler OnMessage;
        event XmppPresenceHandler OnPresence;
        event XmppRosterHandler OnRosterItem;
        event XmppExceptionHandler OnException;
        void Open();
        void Close();
        void Send(IXmppMessageInfo messageInfo);
        void SetPresence(IXmppPresenceInfo presenceInfo);
        IXmppRosterManager RosterManager { get; set; }
    }

    public interface IXmppRosterManager
    {
        void AddRosterItem(string username, string nickname);
    }

    /// <summary>
    /// Used by both ISender.Send and ISendService.Dispatch. Recipients is a list, so one message
    /// can name several recipients.
    /// </summary>
    public interface IMessageInfo
    {
        string Body { get; set; }
        string Subject { get; set; }
        IList<string> Recipients { get; set; }
        string From { get; set; }
    }

    public interface ISender
    {
        void Send(IMessageInfo messageInfo);
    }

    public interface ISendService
    {
        void Dispatch(IMessageInfo messageInfo);
    }
    
    /// <summary>
    /// Name appears both here and in ITrackable, and one public Name property on a class satisfies
    /// both. Through ITrackable and IOverlay, a person also has a last known location and a marker.
    /// </summary>
    public interface IPerson : ITrackable, IOverlay
    {
        string ID { get; set; }
        string Name { get; set; }
        IUserChatSettings ChatSettings { get; set; }
        string ProfileImageUrl { get; set; }
        System.Drawing.Image ProfileImage { get; set; }
    }

    public enum LocationChangedItem
    {
        Location,
        Speed,
        Bearing,
        DeviceName,
        State,
        Fix,
        Status
    }

    public interface ITrackable
    {
        string Name { get; set; }
        ILocation LastKnownLocation { get; set; }
    }

    public enum GpsFixState
    {
        Unknown,
        Obtained,
        Lost
    }

    /// <summary>
    /// Observers register through IPublisher and receive LocationChangedEventArgs. The read-only
    /// Location, Speed, Bearing, DeviceName, DeviceState and FixState mirror the fields those event
    /// args carry. IDisposable lets the engine sit in a using block.
    /// </summary>
    public interface ILocationEngine : IPublisher<ILocationObserver>, IDisposable
    {
        void Detect();
        void StartGps();
        void StopGps();
        IGpsSettings GpsSettings { get; set; }
        bool IsRunning { get; }
        /// <summary>
        /// Paused is settable while IsRunning is read-only, so pausing is a separate switch from
        /// StartGps and StopGps.
        /// </summary>
        bool Paused { get; set; }
        ILocation Location { get; }
        double Speed { get; }
        double Bearing { get; }
        string DeviceName { get; }
        GpsDeviceState DeviceState { get; }
        GpsFixState FixState { get; }
    }

    /// <summary>
    /// Dispose is declared directly rather than through IDisposable, so a variable typed
    /// IGpsProvider cannot go in a using statement. FixObtained and FixLost carry plain EventArgs,
    /// and DeviceDetectionComplete uses the non-generic EventHandler.
    /// </summary>
    public interface IGpsProvider
    {
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<SpeedEventArgs> SpeedChanged;
        event EventHandler<EventArgs> FixObtained;
        event EventHandler<EventArgs> FixLost;
        event EventHandler<StateEventArgs> DeviceStateChanged;
        event EventHandler<BearingEventArgs> BearingChanged;
        event EventHandler<DeviceEventArgs> DeviceDetected;
        event EventHandler DeviceDetectionComplete;
        void Start(IGpsSettings settings);
        void Stop();
        void Detect();
        void Dispose();
        bool IsStarted { get; }
        IGpsSettings DeviceSettings { get; }
    }

    public interface IPowerManager
    {
        bool ScreenBacklightAlwaysOn { get; set; }
    }

    /// <summary>
    /// WebServices and MapProviders have no setters, so callers add entries to the returned
    /// dictionaries rather than replacing them. The other sections are settable.
    /// </summary>
    public interface IConfig
    {
        IChatServiceSettings ChatServiceSettings { get; set; }
        IMapSettings MapSettings { get; set; }
        IDictionary<string, IWebService> WebServices { get; }
        IDictionary<string, IMappingProvider> MapProviders { get; }
        IGpsSettings GpsSettings { get; set; }
        ISmsSettings SmsSettings { get; set; }
        bool RunStartupWizard { get; set; }
        int Version { get; set; }
    }

    public interface ISmsSettings
    {
        bool IsInterceptorEnabled { get; set; }
        string Passphrase { get; set; }
    }

    public interface IDeserializer<Tin, Tout>
    {
        Tout Deserialize(Tin input);
    }

    public interface IConfigObserver
    {
        void ConfigChanged(object sender, ConfigEventArgs e);
    }

    /// <summary>
    /// Returns an ICellTowerInfo, which is the input ICellTowerInfoGeocoder turns into a
    /// coordinate.
    /// </summary>
    public interface IRIL
    {
        ICellTowerInfo GetCellTowerInfo();
    }


    public interface ICellTowerInfoGeocoder
    {
        ICoordinate Geocode(ICellTowerInfo cellTowerInfo);
    }

    /// <summary>
    /// The country code, network code, location area code and cell ID together identify one cell,
    /// and all four are unsigned.
    /// </summary>
    public interface ICellTowerInfo
    {
        uint MobileCountryCode { get; set; }
        uint MobileNetworkCode { get; set; }
        uint LocationAreaCode { get; set; }
        uint CellID { get; set; }
    }

    
    public enum TrackerMode
    {
        None,
        Subject,
        Self
    }

    public interface ITrackerState
    {
        TrackerMode Mode { get; set; }
        ITrackable Subject { get; set; }
    }

    /// <summary>
    /// Observers register through IPublisher. Load and Save share names with ConfigEventType, the
    /// value ConfigEventArgs carries to IConfigObserver.
    /// </summary>
    public interface IConfigEventPublisher : IPublisher<IConfigObserver>
    {
        IConfig Config { get; }
        void CheckForUpdates();
        void Load();
        void Save();
    }

    public interface IPublisher<T>
    {
        void AddObserver(T observer);
        void RemoveObserver(T observer);
    }

    /// <summary>
    /// Paint draws into a System.Drawing.Graphics. Location is settable, while Width, Height and
    /// Position are read-only, so the implementation derives the bounds.
    /// </summary>
    public interface IMarker
    {
        void Paint(System.Drawing.Graphics g);
        System.Drawing.Point Location { get; set; }
        int Width { get; }
        int Height { get; }
        bool Visible { get; set; }
        System.Drawing.Rectangle Position { get; }
    }

    public interface IPersonMarker : IMarker
    {
        IPerson Person { get; set; }
    }

    /// <summary>
    /// IPerson and IGeoTag extend this, so each carries an IMarker to draw.
    /// </summary>
    public interface IOverlay
    {
        IMarker Marker { get; set; }
    }

    public interface IMapObserver
    {
        void MapChanged(object sender, MapChangedEventArgs e);
    }

    /// <summary>
    /// All three callbacks take ChatEventArgs. Which of its MessageInfo, Presence or RosterInfo is
    /// set depends on the constructor used.
    /// </summary>
    public interface IChatObserver
    {
        void MessageReceived(object sender, ChatEventArgs e);
        void PresenceChanged(object sender, ChatEventArgs e);
        void RosterItemChanged(object sender, ChatEventArgs e);
    }

    public interface ILocationObserver
    {
        void LocationChanged(object sender, LocationChangedEventArgs e);
    }

    public interface IContactObserver
    {
        void ContactUpdated(object sender, ContactEventArgs e);
    }

    public interface IEventsObserver
    {
        void EventUpdated(object sender, EventsEventArgs e);
    }

    public interface IWebServiceObserver
    {
        void ContactsLoaded(object sender, WebServiceContactsEventArgs e);
        void StatusChanged(object sender, WebServiceStatusEventArgs e);
    }

    public interface IWebServiceScheduleObserver
    {
        void WebServiceInvoked(object sender, WebServiceEventArgs e);
        void WebServiceException(object sender, WebServiceEventArgs e);
    }

    /// <summary>
    /// RosterItem and MessageInfo are write-only, so callers can push values in but cannot read
    /// them back through this interface.
    /// </summary>
    public interface IChatEventPublisher : IPublisher<IChatObserver>
    {
        IXmppRosterInfo RosterItem { set; }
        IXmppMessageInfo MessageInfo { set; }
        XmppPresenceShow Presence { get; set; }
    }

    public interface ITrackingEventPublisher : IPublisher<ITrackingObserver>
    {
        IPerson TrackedPerson { get; set; }
        bool IsTracking();
        void StopTracking();
    }

    /// <summary>
    /// TrackingStarted carries the tracked person in ContactEventArgs, while TrackingEnded gets
    /// plain EventArgs.
    /// </summary>
    public interface ITrackingObserver
    {
        void TrackingStarted(object sender, ContactEventArgs e);
        void TrackingEnded(object sender, EventArgs e);
    }

    /// <summary>
    /// Every delegate here except TileEventHandler matches an observer method. For example,
    /// ConfigEventHandler fits IConfigObserver.ConfigChanged and ChatEventHandler fits the three
    /// IChatObserver methods, so observer methods convert to these delegates directly.
    /// </summary>
    public delegate void ChatEventHandler(object sender, ChatEventArgs e);
    public delegate void ConfigEventHandler(object sender, ConfigEventArgs e);
    public delegate void ContactEventHandler(object sender, ContactEventArgs e);
    public delegate void EventsEventHandler(object sender, EventsEventArgs e);
    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs e);
    public delegate void TileEventHandler(object sender, TileEventArgs e);
    public delegate void WebServiceContactsEventHandler(object sender, WebServiceContactsEventArgs e);
    public delegate void WebServiceStatusEventHandler(object sender, WebServiceStatusEventArgs e);
    /// <summary>
    /// The XMPP delegates take no sender. They carry an exception, nothing on login, a message,
    /// presence as user and status strings, or a roster item.
    /// </summary>
    public delegate void XmppExceptionHandler(Exception ex);
    public delegate void XmppLoginHandler();
    public delegate void XmppMessageHandler(IXmppMessageInfo messageInfo);
    public delegate void XmppPresenceHandler(string user, string status);
    public delegate void XmppRosterHandler(IXmppRosterInfo rosterInfo);
}

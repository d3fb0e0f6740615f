namespace Evvador.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// TValue must be ICacheable so the cache can read each entry's BytesUsed. TKey must implement
    /// IComparable, so keys can be ordered.
    /// </summary>
    public interface ICache<TKey, TValue>
        where TKey : IComparable<TKey>
        where TValue : ICacheable
    {
        /// <summary>
        /// Gets cached value
        /// </summary>
        TValue this[TKey key] { get; }

        /// <summary>
        /// true = value exists in cache
        /// </summary>
        bool ContainsKey(TKey key);

        /// <summary>
        /// Adds value to cache
        /// </summary>
        /// <param name="key">key for lookup within cache</param>
        /// <param name="value">reference to valid value for caching</param>
        void Add(TKey key, TValue value);
        void Remove(TKey key);
        /// <summary>
        /// Clears every entry, whereas Remove drops one key.
        /// </summary>
        void PurgeAll();
    }

    public interface IDependencyResolver
    {
        T Resolve<T>();
    }

    public interface ILogger
    {
        /// <summary>
        /// Logs the passed parameter.
        /// </summary>
        /// <param name="message">The data to log.</param>
        void Log(string message);
        /// <summary>
        /// Logs the full expection
        /// </summary>
        void Log(Exception ex);
        /// <summary>
        /// Logs via string.Format()
        /// </summary>
        void LogFormat(string format, params object[] args);
        /// <summary>
        /// Adds a format provider for culture-specific output. For example, format "{0} tiles" with
        /// argument 3 logs "3 tiles".
        /// </summary>
        void LogFormat(
            IFormatProvider provider,
            string format,
            params object[] args);
    }

    public interface IWebService
    {
        string Name { get; set; }
        /// <summary>
        /// Read-only list. Commands are added through AddCommandInfo rather than by replacing the
        /// list.
        /// </summary>
        IList<IWebServiceCommandInfo> Commands { get; }
        void AddCommandInfo(IWebServiceCommandInfo cmdInfo);
        /// <summary>
        /// Builds the request from one command plus its parameters. Pass CommandParameters.Empty
        /// when there are none.
        /// </summary>
        IHttpRequestInfo GetHttpWebRequest(
            IWebServiceCommandInfo cmdInfo,
            CommandParameters paramList);
        IAuthenticationInfo AuthenticationInfo { get; set; }
        bool IsEnabled { get; set; }
        bool IsMandatory { get; set; }
    }

    public interface IWebServiceCommandInfo
    {
        IWebService WebService { get; set; }
        bool IsEnabled { get; set; }
        Uri Uri { get; set; }
        HttpMethod HttpMethod { get; set; }
        string CommandType { get; set; }
        string TypeDescription { get; }
        TimeSpan ScheduleInterval { get; set; }
        string Frequency { get; }
        int Radius { get; set; }
        IStreamDeserializer StreamDeserializer { get; set; }
    }
}

/*
 * Describes one remote service: its name, enabled and mandatory flags, authentication settings and
 * the command definitions it owns. GetHttpWebRequest turns a command and its parameters into an
 * HttpRequestInfo. It fills URI placeholders, cuts unfilled query placeholders and adds
 * query-string or OAuth credentials to the URL. For POST it encodes a body, and for
 * challenge-response authentication it adds a Basic Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.Globalization;
using System.Text.RegularExpressions;
using Evvador.Interfaces;

namespace Evvador
{
    public class WebService : IWebService
    {
        private string m_name;
        /// <summary>
        /// Starts as StandardAuthenticationInfo.Empty rather than null.
        /// </summary>
        private IAuthenticationInfo m_authenticationInfo = StandardAuthenticationInfo.Empty;
        IList<IWebServiceCommandInfo> m_commands = new List<IWebServiceCommandInfo>();

        private bool m_IsEnabled;
        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set { m_IsEnabled = value; }
        }

        private bool m_IsMandatory;
        public bool IsMandatory
        {
            get { return m_IsMandatory; }
            set { m_IsMandatory = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public IList< IWebServiceCommandInfo > Commands
        {
            // Returns the internal list itself; AddCommandInfo is the path that also sets each
            // command's WebService back-link.
            get { return m_commands; }
        }

        public IAuthenticationInfo AuthenticationInfo
        {
            get { return m_authenticationInfo; }
            set { m_authenticationInfo = value; }
        }
        
        public WebService(string name)
        {
            m_name = name;
        }

        public void AddCommandInfo(IWebServiceCommandInfo cmdInfo)
        {
            // The back-link is set before the command is stored, so every command in the list
            // points at this service.
            cmdInfo.WebService = this;
            m_commands.Add(cmdInfo);
        }
        
        public IHttpRequestInfo GetHttpWebRequest(IWebServiceCommandInfo cmdInfo, CommandParameters cmdParams)
        {
            string url = cmdInfo.Uri.ToString();
            
            // Values are escaped, so an & or = in an address is not read as a separator.
            foreach (var param in cmdParams.Params)
            {
                // Replacement is literal and case-sensitive: ?lat={lat} with lat 59.9 becomes
                // ?lat=59.9, and every occurrence of the same key is filled.
                url = url.Replace("{" + param.Key + "}", Uri.EscapeDataString(param.Value));
            }

            // Cuts placeholders no parameter filled but keeps the key, so ?a=1&b={b} becomes
            // ?a=1&b=. Placeholders not preceded by ?name= or &name= are left as they are.
            var pattern = @"(?<p1>\?|\&)(?<p2>\w+=)\{\w+\}";
            var evaluator = new MatchEvaluator( m => m.Groups["p1"].Value + m.Groups["p2"].Value );

            url = Regex.Replace(url, pattern, evaluator, RegexOptions.IgnoreCase);

            // Credentials are appended after placeholder handling, so the cleanup pattern never
            // touches them, and before the request is built from the final URL.
            AppendAuthenticationInfoToUrl(ref url, cmdInfo.HttpMethod);

            var httpRequestInfo = new HttpRequestInfo(url, cmdInfo.HttpMethod);

            if (cmdInfo.HttpMethod == HttpMethod.Post)
            {
                // POST also sends every parameter as an ASCII body of key=value& pairs, such as
                // lat=59.9&lon=10.7& with its trailing ampersand; values are escaped, keys are
                // not.
                var enc = new System.Text.ASCIIEncoding();
                var sb = new StringBuilder();
                foreach (var param in cmdParams.Params)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}={1}&", param.Key, Uri.EscapeDataString(param.Value));
                }

                httpRequestInfo.Data = enc.GetBytes(sb.ToString());
            }

            if (AuthenticationInfo is ChallengeResponseAuthentication)
            {
                var userInfo = GetUserInfo (AuthenticationInfo as ChallengeResponseAuthentication);
                string authInfo = string.Format("{0}:{1}", userInfo.Username, userInfo.Password);
                
                // The Basic scheme sends base64 of "username:password" encoded as ASCII, so
                // characters outside ASCII become '?' before encoding.
                httpRequestInfo.Headers.Add("Authorization", "Basic " + Convert.ToBase64String( System.Text.Encoding.ASCII.GetBytes(authInfo) ) );
            }
            return httpRequestInfo;
        }

        private void AppendAuthenticationInfoToUrl(ref string url, HttpMethod httpMethod)
        {
            if (AuthenticationInfo is QueryStringAuthentication)
            {
                var authInfo = AuthenticationInfo as QueryStringAuthentication;
                string password = authInfo.Password;
                
                if (authInfo.SignatureType == SignatureTypes.SHA1)
                {
                    // With the SHA1 signature type, the hash from Evvador.Security.Cryptography is
                    // sent in place of the plain password.
                    password = Evvador.Security.Cryptography.SHA1Hash(password);
                }

                // IndexOf greater than 0 means a '?' after the first character, so an existing
                // query gets & and otherwise ? starts one. Username and password are appended
                // without escaping.
                url += (url.IndexOf("?")>0 ? "&" : "?");
                url += string.Format("username={0}&password={1}", authInfo.Username, password);
            }

            if (AuthenticationInfo is OAuthAuthenticationInfo)
            {
                var authInfo = AuthenticationInfo as OAuthAuthenticationInfo;
                // OAuth.GetUrl returns the complete signed URL, which replaces url, so anything
                // appended above is part of what gets signed.
                var oAuth = new OAuth();
                // Signed with the method the request is sent with.
                url = oAuth.GetUrl(url, authInfo.Consumerkey, authInfo.Consumersecret, httpMethod.ToString().ToUpper(), authInfo.Token, authInfo.Secret, authInfo.SignatureType);
            }
        }

        private static IUserInfo GetUserInfo(ChallengeResponseAuthentication authInfo)
        {
            return new UserInfo(authInfo.Username, authInfo.Password);
        }

    }
}

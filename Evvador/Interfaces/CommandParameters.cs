/*
 * Builds an ordered list of string key/value pairs, the parameter set that
 * IWebService.GetHttpWebRequest takes. Add appends without checking keys, so duplicate keys are
 * kept in insertion order.
 */
namespace Evvador.Interfaces
{
    using System.Collections.Generic;

    public class CommandParameters
    {
        private List<KeyValuePair<string, string>> m_params = new List<KeyValuePair<string, string>>();

        #region Constructor
        public CommandParameters()
        { }
        #endregion

        public void Add(string key, string value)
        {
            m_params.Add(new KeyValuePair<string, string>(key, value));
        }

        #region Properties
        public List<KeyValuePair<string, string>> Params
        {
            get { return m_params; }
            set { m_params = value; }
        }

        /// <summary>
        /// Builds a new instance on each read, so adding to one Empty never changes another
        /// caller's.
        /// </summary>
        public static CommandParameters Empty
        {
            get { return new CommandParameters(); }
        } 
        #endregion

    }
}

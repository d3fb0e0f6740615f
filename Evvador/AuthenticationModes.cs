namespace Evvador
{
    /*
    For enums to be extandable, we would have to go this to need. Otherwise no one can extend
    this class.
    */

    public abstract class AuthenticationModes
    {
        /// <summary>
        /// Subclasses can add further mode names; the class itself cannot be instantiated.
        /// </summary>
        protected AuthenticationModes()
        {
        }

        public static string QueryString = "querystring";
        public static string Windows = "windows";
        public static string OAuth = "oauth";
    }

}

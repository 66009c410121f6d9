using System.Web.Script.Serialization;

namespace SPTwitterAuthSPSVB2013.classes
{
    public static class GenUtil
    {
        /// <summary>
        /// Prefix of the root web property bag key under which a user's Twitter tokens are stored.
        /// </summary>
        private const string PROP_BAG_KEY_PREFIX = "SPTwitterAuthSPSVB2013_";

        public static bool IsNull(string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        public static string SafeTrim(object value)
        {
            return value == null ? "" : value.ToString().Trim();
        }

        /// <summary>
        /// Turns a claims login name such as "i:0#.f|membershipprovider|bob" into "bob"; a name
        /// without claims encoding is returned trimmed.
        /// </summary>
        public static string ExtractLoginNameFromClaims(string loginName)
        {
            string name = SafeTrim(loginName);
            return name.Substring(name.LastIndexOf('|') + 1);
        }

        public static string GetPropBagKeyName(string loginName)
        {
            return PROP_BAG_KEY_PREFIX + SafeTrim(loginName).ToLower();
        }

        public static class JSONHelper
        {
            /// <summary>
            /// Reads the stored token JSON, e.g. {"Token":"...","TokenSecret":"..."}.
            /// </summary>
            public static TwitterData DeSerialize(string json)
            {
                return new JavaScriptSerializer().Deserialize<TwitterData>(json);
            }
        }
    }
}

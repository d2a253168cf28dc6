/*
 * Shared settings object reached through Instance, holding the server base endpoint, an auth token
 * and a fixed client id. Setting BaseEndpoint also copies it to MOBILEEndpoint, with null becoming
 * an empty string.
 */
namespace MiroLor
{
    public class GlobalSetting
    {
        private static readonly GlobalSetting _instance = new GlobalSetting();
        public static GlobalSetting Instance { get { return _instance; } }

        string DefaultEndpoint = "http://apps.example/mobileapp";

        string _baseEndpoint = string.Empty;

        public GlobalSetting()
        {
            AuthToken = "INSERT AUTHENTICATION TOKEN";
            // Assigning through the property setter rather than the field is what fills
            // MOBILEEndpoint at startup.
            BaseEndpoint = DefaultEndpoint;
        }

        public string BaseEndpoint
        {
            get
            {
                return _baseEndpoint;
            }
            set
            {
                _baseEndpoint = value;
                UpdateEndpoint(_baseEndpoint);
            }
        }

        public string AuthToken { get; set; }

        public string ClientId
        {
            get
            {
                return "MiroLor";
            }
        }

        public string MOBILEEndpoint { get; set; }

        private void UpdateEndpoint(string baseEndpoint)
        {
            MOBILEEndpoint = baseEndpoint != null ? baseEndpoint : "";
        }
    }
}

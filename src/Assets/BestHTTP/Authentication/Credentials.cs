namespace BestHTTP.Authentication
{
    /// <summary>
    /// A generic class to store authentication data.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// The type of the used authentication
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; private set; }

        public Credentials(string userName, string password):this(AuthenticationTypes.Unknown, userName, password)
        {
        }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
    }
}

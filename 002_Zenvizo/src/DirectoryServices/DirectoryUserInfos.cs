/*
 * Holds an authentication type, a group string, and a DirectoryUsername built from a domain and
 * login, all read-only after construction.
 */
namespace Zenvizo.DirectoryServices
{
    public class DirectoryUserInfos
    {
        private string authType;
        private DirectoryUsername username;
        private string groups;
        
        public DirectoryUserInfos(
            string authType, 
            string domain, 
            string login,
            string groups)
        {
            this.authType = authType;
            // Domain and login are kept together here, and DirectoryUsername.ToString renders them
            // as DOMAIN\login with the domain upper-cased.
            username = new DirectoryUsername(domain,login);
            this.groups = groups;
        }
        
        #region Properties

        public string AuthType
        {
            get {  return authType; }
        }

        public DirectoryUsername Username
        {
            get { return username; }
        }

        public string Groups
        {
            get { return groups; }
        }
        #endregion

    }
}

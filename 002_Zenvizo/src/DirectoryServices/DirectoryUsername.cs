using System;

namespace Zenvizo.DirectoryServices
{
    /// <summary>
    /// This class is used to keep the domain and login of the connected Windows user.
    /// </summary>
    public class DirectoryUsername
    {
        /// <summary>
        /// Values are stored as given; null is not rejected here.
        /// </summary>
        private string domain;
        private string login;

        public DirectoryUsername(
            string domain,
            string login)
        {
            this.domain = domain;
            this.login = login;
        }

        #region Properties

        public string Domain
        {
            get
            {
                return domain;
            }
        }

        public string Login
        {
            get { return login; }
        }

        #endregion

        public override string ToString()
        {
            // Gives DOMAIN\login with the domain upper-cased and the login unchanged, e.g. "corp",
            // "jdoe" gives CORP\jdoe. Throws if domain is null.
            return domain.ToUpper() + "\\" + login;
        }
    }
}

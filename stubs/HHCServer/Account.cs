// Stand-in for the vendor's sync server: an account of <data>/accounts.xml.
namespace HHCServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    public class Account
    {
        public string User;
        public string Password;
        /// <summary>Key or Trial.</summary>
        public string Type;
        /// <summary>BBPro and the like.</summary>
        public string TypeName;
        /// <summary>Active, Expired or Disabled.</summary>
        public string Status;
        /// <summary>UTC.</summary>
        public DateTime Expiration;

        public bool IsDisabled
        {
            get { return Status == "Disabled"; }
        }

        public bool IsExpired
        {
            get { return Status == "Expired" || Expiration < DateTime.UtcNow; }
        }

        /// <summary>
        /// Reads &lt;accounts&gt;&lt;account user password type typeName status expiration/&gt;...
        /// </summary>
        public static Dictionary<string, Account> Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);

            Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.Ordinal);
            foreach (XmlElement node in doc.SelectNodes("/accounts/account"))
            {
                Account account = new Account();
                account.User = required(node, "user");
                account.Password = required(node, "password");
                account.Type = required(node, "type");
                account.TypeName = required(node, "typeName");
                account.Status = required(node, "status");
                account.Expiration = DateTime.Parse(required(node, "expiration"), CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                accounts[account.User] = account;
            }
            return accounts;
        }

        private static string required(XmlElement node, string name)
        {
            if (!node.HasAttribute(name))
            {
                throw new FormatException("accounts.xml: an account lacks the attribute " + name);
            }
            return node.GetAttribute(name);
        }
    }
}

// Stand-in for the Authorization service, a sign-in service that can't be had here: it answers
// from AuthorizationUsers.txt beside it, one user a line with the tab-separated fields
// user, password, product id, pc text and e-mail.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Jalsafen.Client.Deployment.AuthorizationReference;

namespace Jalsafen.AuthorizationService
{
    public class AuthorizationService : IAuthorization
    {
        /// <summary>
        /// For a known user, the product and the attributes "user", "pc" and "email", fields split
        /// by 0x01 and tag and value by 0x02; otherwise empty fields.
        /// </summary>
        public UpdateInfo Authenticate(string userName, string password)
        {
            string usersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuthorizationUsers.txt");
            string[] user = File.ReadAllLines(usersFile).Select(l => l.Split('\t'))
                .FirstOrDefault(f => f.Length == 5 && f[0] == userName && f[1] == password);
            if (user == null)
            {
                return new UpdateInfo { ProductId = string.Empty, DynamicAttributes = string.Empty };
            }
            return new UpdateInfo
            {
                ProductId = user[2],
                DynamicAttributes = "user\u0002" + user[0] + "\u0001pc\u0002" + user[3] + "\u0001email\u0002" + user[4]
            };
        }

        static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(AuthorizationService)))
            {
                host.Open();
                Console.WriteLine("Authorization service stand-in listening; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}

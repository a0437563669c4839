using System.Runtime.Serialization;
using System.ServiceModel;

namespace Jalsafen.Client.Deployment.AuthorizationReference
{
    /// <summary>
    /// The Authorization service: signs a user in and tells which product to install.
    /// </summary>
    [ServiceContract]
    public interface IAuthorization
    {
        [OperationContract]
        UpdateInfo Authenticate(string userName, string password);
    }

    /// <summary>
    /// The reply of the Authorization service. DynamicAttributes holds fields separated by 0x01,
    /// each a tag and a value separated by 0x02.
    /// </summary>
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public string ProductId { get; set; }

        [DataMember]
        public string DynamicAttributes { get; set; }
    }

    /// <summary>
    /// Client of the Authorization service, set up from an endpoint of the configuration file.
    /// </summary>
    public class AuthorizationClient : ClientBase<IAuthorization>, IAuthorization
    {
        public AuthorizationClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public UpdateInfo Authenticate(string userName, string password)
        {
            return Channel.Authenticate(userName, password);
        }
    }
}

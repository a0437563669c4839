/*
 * xUnit tests for the deployment helpers. They cover parsing and validation of paired command-line
 * settings, a cipher whose output must fit in one command-line token, lookup of embedded images
 * and strings, and a round trip through the authorization client. That last test runs against a
 * stub service self-hosted in the test process. Each test builds its own objects; only the client
 * test holds a shared resource, a fixed local port that it releases in finally.
 */
using System;
using System.Drawing;
using System.ServiceModel;
using Jalsafen.Client.Deployment.Application;
using Jalsafen.Client.Deployment.AuthorizationReference;
using Jalsafen.Client.Deployment.Helper;
using Xunit;

namespace Jalsafen.Client.Tests
{
    public class ParamInfoSettingsTests
    {
        [Fact]
        public void ReplyTextWithEmailParsesAndValidates()
        {
            ParamInfoSettings settings = new ParamInfoSettings { ProductName = "JalsaFen" };
            // Input is alternating "-name value" tokens; with a product name set and values read,
            // Validate must not throw.
            settings.Parse("-server host -port 8080 -email" + " " + "john@firm.com");
            settings.Validate();
        }

        [Fact]
        public void ValueWithoutNameOrNameWithoutValueThrowsFormatException()
        {
            // Each case breaks the pairing: a leading bare value, a name followed directly by
            // another name, and a trailing name with no value.
            Assert.Throws<FormatException>(() => new ParamInfoSettings().Parse("host -port 8080"));
            Assert.Throws<FormatException>(() => new ParamInfoSettings().Parse("-server -port 8080"));
            Assert.Throws<FormatException>(() => new ParamInfoSettings().Parse("-server host -email"));
        }

        [Fact]
        public void NothingReadOrNoProductFailsValidate()
        {
            ParamInfoSettings nothingRead = new ParamInfoSettings { ProductName = "JalsaFen" };
            // Whitespace-only input parses without error but reads nothing, so only Validate
            // rejects it.
            nothingRead.Parse("  ");
            Assert.ThrowsAny<Exception>(() => nothingRead.Validate());

            ParamInfoSettings noProduct = new ParamInfoSettings();
            noProduct.Parse("-server host");
            Assert.ThrowsAny<Exception>(() => noProduct.Validate());
        }
    }

    public class StringCipherTests
    {
        [Fact]
        public void EncryptsRestartArgumentsIntoOneArgument()
        {
            string arguments = "\"-DP\" \"C:\\Program Files\\JalsaFen\" \"-U\" \"john\"";
            string encrypted = StringCipher.Encrypt(arguments);

            // With no quotes or spaces, the result can be passed on as a single unquoted
            // command-line argument.
            Assert.DoesNotContain("\"", encrypted);
            Assert.DoesNotContain(" ", encrypted);
            Assert.NotEqual(arguments, encrypted);
            // Different input must give different output, so the result is not a constant.
            Assert.NotEqual(encrypted, StringCipher.Encrypt("\"-DP\" \"C:\\Other\""));
        }
    }

    public class ResourcesTests
    {
        [Fact]
        public void AssemblyCarriesItsImagesAndStrings()
        {
            Assert.NotNull(WhiteLabelResources.GetImage("BgZenmebex"));
            // An unknown image name yields null rather than an exception.
            Assert.Null(WhiteLabelResources.GetImage("NoSuchImage"));
            Assert.False(string.IsNullOrEmpty(Jalsafen.Client.Deployment.Application.Resources.GetString("UI_SplashTitle")));
            Assert.IsType<Bitmap>(Jalsafen.Client.Deployment.Application.Resources.GetImage("information.bmp"));
        }
    }

    public class AuthorizationClientTests
    {
        /// <summary>
        /// Stub service that concatenates the credentials into ProductId, so the test can see that
        /// both arguments reached the server.
        /// </summary>
        private class Authorization : IAuthorization
        {
            public UpdateInfo Authenticate(string userName, string password)
            {
                return new UpdateInfo { ProductId = userName + password, DynamicAttributes = "user\u0002john\u0001pc\u0002-server host -email\u0001email\u0002john@firm.com" };
            }
        }

        [Fact]
        public void AuthenticateReturnsTheServiceReply()
        {
            ServiceHost host = new ServiceHost(new Authorization());
            // WCF requires single-instance mode when the host is built from an existing object;
            // without it Open throws.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(IAuthorization), new BasicHttpBinding(), "http://127.0.0.1:8734/Authorization");
            host.Open();
            try
            {
                AuthorizationClient client = new AuthorizationClient("BasicHttpBinding_IAuthorization");
                UpdateInfo info = client.Authenticate("john", "secret");
                client.Close();

                Assert.Equal("johnsecret", info.ProductId);
                Assert.Equal("user\u0002john\u0001pc\u0002-server host -email\u0001email\u0002john@firm.com", info.DynamicAttributes);
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                host.Close();
            }
        }
    }
}

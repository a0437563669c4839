using System;
using System.Collections.Generic;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// The product and the parameters that the authorization reply hands to the installer.
    /// </summary>
    public class ParamInfoSettings
    {
        #region Member Variables
        private Dictionary<string, string> m_parameters = new Dictionary<string, string>();
        #endregion Member Variables

        #region Properties
        /// <summary>
        /// The product that the user is authorized for.
        /// </summary>
        public string ProductName { get; set; }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Reads white-space separated "-name value" pairs, for example
        /// "-server host -port 8080 -email john@firm.com". A value with no name before it, or a
        /// name with no value, throws FormatException.
        /// </summary>
        public void Parse(string parameterInfo)
        {
            string[] tokens = parameterInfo.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (!tokens[i].StartsWith("-") || tokens[i].Length == 1)
                {
                    throw new FormatException("Parameter value without a name: " + tokens[i]);
                }
                if (i + 1 == tokens.Length || tokens[i + 1].StartsWith("-"))
                {
                    throw new FormatException("Parameter without a value: " + tokens[i]);
                }
                m_parameters[tokens[i].Substring(1)] = tokens[i + 1];
            }
        }

        /// <summary>
        /// Throws when there is no product or no parameter was read.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(ProductName))
            {
                throw new InvalidOperationException("No product is given.");
            }
            if (m_parameters.Count == 0)
            {
                throw new InvalidOperationException("No parameter is given.");
            }
        }
        #endregion Public Methods
    }
}

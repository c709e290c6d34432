/*
 * Login view model that carries a token instead of credentials, plus a failed-code flag. Its
 * constructor starts EnabledProviders as an empty list, so the list is not null until it is
 * replaced.
 */
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Google.Authenticator;
using QRCoder;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Mvc.Models
{
    public class MultifactorLoginModel
    {
        public MultifactorLoginModel()
        {
            EnabledProviders = new List<IProvider>();
        }
        
        public string Token { get; set; }

        public string SecurityCode { get; set; }

        public int MultifactorModeId { get; set; }

        public bool FailedSecurityCode { get; set; }

        public bool RememberThisDevice { get; set; }

        public IList<IProvider> EnabledProviders { get; set; }        
    }
}

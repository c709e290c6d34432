/*
 * Posted from step to step in the front-end login. It carries credentials, the chosen provider
 * mode, the code and the remember flag. The controller refills EnabledProviders at each step
 * instead of trusting posted data.
 */
using System.Collections.Generic;
using Zalrivel.MultifactorAuthentication.Business.Providers;
using Zalrivel.MultifactorAuthentication.Business.Providers.Interfaces;
using Google.Authenticator;
using QRCoder;
using Telerik.Sitefinity.Security.Model;

namespace Zalrivel.MultifactorAuthentication.Mvc.Models
{
    public class MultifactorFrontEndLoginModel
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string SecurityCode { get; set; }

        /// <summary>
        /// Matched against each provider's Mode cast to int.
        /// </summary>
        public int MultifactorModeId { get; set; }

        public bool RememberThisDevice { get; set; }

        public string Error { get; set; }

        public string ReturnUrl { get; set; }

        public IList<IProvider> EnabledProviders { get; set; }        
    }
}

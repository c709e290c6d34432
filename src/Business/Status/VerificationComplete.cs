/*
 * Keeps a per-request flag in HttpContext.Items, stored as "true" or "false" under a key built
 * from the namespace and class name. The controller sets it before re-authenticating a user. The
 * login handler reads and clears it to let that one login through.
 */
using System.Web;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    /// <summary>
    /// Namespaced with class name for persistence in HttpContext across multiple libraries
    /// </summary>
    public class VerificationComplete : IVerificationComplete
    {
        private const string Key = nameof(Zalrivel) + "." + nameof(MultifactorAuthentication) + "." + nameof(Business) + "." +
                                   nameof(Status) + "." + nameof(VerificationComplete);

        private readonly HttpContextBase _httpContext;

        public VerificationComplete(HttpContextBase httpContext)
        {
            _httpContext = httpContext;
        }

        public bool GetVerificationComplete()
        {
            var obj = _httpContext.Items[Key] as string;
            // A missing key, or any value other than "true", reads as false.
            return !string.IsNullOrWhiteSpace(obj) && obj == "true";
        }

        public void SetVerificationComplete(bool complete)
        {
            if (complete)
            {
                _httpContext.Items[Key] = "true";
            }
            else
            {
                _httpContext.Items[Key] = "false";
            }
        }
    }
}

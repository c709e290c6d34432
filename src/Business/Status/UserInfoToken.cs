/*
 * Data carried inside the protected token from login through the MFA steps.
 */
using System;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    public class UserInfoToken
    {
        public Guid UserId { get; set; }
        public DateTime ExpirationUtc { get; set; }
        public string ReturnUrl { get; set; }
    }
}

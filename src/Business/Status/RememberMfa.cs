/*
 * Remembers, in an HttpOnly cookie, that a browser has passed MFA for an email, so the login
 * handler can skip verification. The cookie value is the email, AES-encrypted under a fixed
 * secret. GetIsMfaPassed decrypts it and compares it with the given email exactly, case included.
 * SetMfaPassed writes nothing when RememberMfaDays is zero or less.
 */
using System.Web;
using Zalrivel.MultifactorAuthentication.Business.Settings.Interfaces;
using Zalrivel.MultifactorAuthentication.Business.Status.Interfaces;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.MultifactorAuthentication.Business.Status
{
    public class RememberMfa : IRememberMfa
    {
        private const string CookieName = "enq.emfamem";
        private const string EncryptionSecret = "<remember-mfa-encryption-secret>";

        private readonly HttpContextBase _context;
        private readonly IAppSettings _appSettings;
        private readonly IDateUtils _dateUtils;
        private readonly IEncryption _encryption;

        public RememberMfa(HttpContextBase context, IAppSettings appSettings, IDateUtils dateUtils, IEncryption encryption)
        {
            _context = context;
            _appSettings = appSettings;
            _dateUtils = dateUtils;
            _encryption = encryption;
        }

        public bool GetIsMfaPassed(string email)
        {
            var cookie = _context.Request.Cookies[CookieName];
            // A blank email, a missing cookie, or a value that IsEncrypted rejects all give false
            // without any decryption being tried.
            if (string.IsNullOrWhiteSpace(email) || cookie == null || !_encryption.IsEncrypted(cookie.Value))
            {
                return false;
            }

            return _encryption.DecryptStringAES(cookie.Value, EncryptionSecret) == email;
        }

        public void SetMfaPassed(string email)
        {
            if (_appSettings.RememberMfaDays <= 0)
            {
                return;
            }

            // Reading a response cookie by name adds it, so it is read only once it is to be set.
            var cookieCollection = _context.Response.Cookies;
            var cookie = cookieCollection[CookieName];
            // An existing cookie is reused rather than added a second time, so repeated calls in
            // one request write a single cookie.
            if (cookie == null)
            {
                cookie = new HttpCookie(CookieName);
                cookieCollection.Add(cookie);
            }

            // With RememberMfaDays of 30, the cookie expires 30 days after the UTC time from
            // IDateUtils.
            cookie.Expires = _dateUtils.GetUtcNow().AddDays(_appSettings.RememberMfaDays);
            cookie.HttpOnly = true;
            cookie.Value = _encryption.EncryptStringAES(email, EncryptionSecret);
        }
    }
}

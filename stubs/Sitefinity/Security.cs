// Part of the stand-in for the Sitefinity host, which can't be had here: its users, kept in memory,
// and its sign-in, through an ASP.NET forms authentication cookie. A signed-in user's identity holds
// only while that user IsLoggedIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Security.Model;
using Telerik.Sitefinity.Services;
using Telerik.Sitefinity.Web.Events;

namespace Telerik.Sitefinity.Security.Model
{
    public class User
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string ExternalProviderName { get; set; }
        public bool IsLoggedIn { get; set; }
        internal string Password { get; set; }
    }
}

namespace Telerik.Sitefinity.Security
{
    public enum UserLoggingReason
    {
        Success,
        UserNotFound,
        UserAlreadyLoggedIn
    }

    public class UserManager : IManager
    {
        private static readonly List<User> Users = new List<User>();

        public static UserManager GetManager() => new UserManager();

        public User CreateUser(string userName, string password, string email)
        {
            var user = new User { Id = Guid.NewGuid(), UserName = userName, Password = password, Email = email };
            lock (Users)
            {
                Users.Add(user);
            }

            return user;
        }

        public User GetUser(Guid id)
        {
            lock (Users)
            {
                return Users.FirstOrDefault(x => x.Id == id);
            }
        }

        public User GetUser(string userName)
        {
            lock (Users)
            {
                return Users.FirstOrDefault(x => String.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool ValidateUser(string userName, string password)
        {
            var user = GetUser(userName);
            return user != null && user.Password == password;
        }

        /// <summary>
        /// Users live in memory, so a change to one is already in force.
        /// </summary>
        public void SaveChanges()
        {
        }
    }

    public class UserProfileManager : IManager
    {
    }

    public static class SecurityManager
    {
        /// <summary>
        /// Checks the password, then signs the user in.
        /// </summary>
        public static UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, string password, bool persistent, out User user)
        {
            if (!UserManager.GetManager().ValidateUser(userName, password))
            {
                user = null;
                EventHub.Raise(new LoginCompletedEvent { LoginResult = UserLoggingReason.UserNotFound });
                return UserLoggingReason.UserNotFound;
            }

            return AuthenticateUser(membershipProviderName, userName, persistent, out user);
        }

        /// <summary>
        /// Signs the user in without a password, and reports the login to the subscribers of
        /// ILoginCompletedEvent.
        /// </summary>
        public static UserLoggingReason AuthenticateUser(string membershipProviderName, string userName, bool persistent, out User user)
        {
            user = UserManager.GetManager().GetUser(userName);
            if (user == null)
            {
                return UserLoggingReason.UserNotFound;
            }

            user.IsLoggedIn = true;
            FormsAuthentication.SetAuthCookie(user.Id.ToString(), persistent);
            EventHub.Raise(new LoginCompletedEvent { LoginResult = UserLoggingReason.Success, UserId = user.Id.ToString() });
            return UserLoggingReason.Success;
        }

        public static void Logout()
        {
            var user = GetCurrentUser();
            if (user != null)
            {
                user.IsLoggedIn = false;
            }

            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// The user named by the request's auth cookie, signed in or not.
        /// </summary>
        internal static User GetCurrentUser()
        {
            var cookie = HttpContext.Current?.Request.Cookies[FormsAuthentication.FormsCookieName];
            var ticket = String.IsNullOrEmpty(cookie?.Value) ? null : FormsAuthentication.Decrypt(cookie.Value);
            return ticket == null || ticket.Expired ? null : UserManager.GetManager().GetUser(Guid.Parse(ticket.Name));
        }
    }
}

namespace Telerik.Sitefinity.Security.Claims
{
    public class SitefinityIdentity
    {
        public SitefinityIdentity(Guid userId)
        {
            UserId = userId;
        }

        public Guid UserId { get; }
    }

    public static class ClaimsManager
    {
        /// <summary>
        /// The signed-in user's identity; an anonymous one, with an empty UserId, otherwise.
        /// </summary>
        public static SitefinityIdentity GetCurrentIdentity()
        {
            var user = SecurityManager.GetCurrentUser();
            return new SitefinityIdentity(user != null && user.IsLoggedIn ? user.Id : Guid.Empty);
        }
    }
}

namespace Telerik.Sitefinity.Web.Events
{
    using Telerik.Sitefinity.Security;
    using Telerik.Sitefinity.Services.Events;

    public interface ILoginCompletedEvent : IEvent
    {
        UserLoggingReason LoginResult { get; }
        string UserId { get; }
    }

    public class LoginCompletedEvent : ILoginCompletedEvent
    {
        public UserLoggingReason LoginResult { get; set; }
        public string UserId { get; set; }
    }
}

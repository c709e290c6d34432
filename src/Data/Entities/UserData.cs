/*
 * The stored MFA record for one user, linked by UserId. The repository keeps its string fields
 * encrypted, and MultifactorStatus reads CodeValidated.
 */
using System;
using Zalrivel.Sitefinity.Utils.Data.Entities;

namespace Zalrivel.MultifactorAuthentication.Data.Entities
{
    public class UserData : Entity
    {
        public string Phone { get; set; }
        public string CarrierDomain { get; set; }
        public string VerificationToken { get; set; }
        public string AppSecretToken { get; set; }
        public DateTime? VerificationTokenExpiration { get; set; }
        public Guid UserId { get; set; }
        public bool CodeValidated { get; set; }
    }
}

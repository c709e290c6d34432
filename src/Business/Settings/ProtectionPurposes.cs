/*
 * Defines a shared string constant, "User ID", in a purposes class.
 */
namespace Zalrivel.MultifactorAuthentication.Business.Settings
{
    public class ProtectionPurposes
    {
        public const string UserId = "User ID";
    }
}

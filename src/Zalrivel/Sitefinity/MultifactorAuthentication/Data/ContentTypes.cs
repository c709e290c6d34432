/*
 * Resolves the runtime type of the multifactor user data content type from its full name through
 * ITypeResolutionService. It resolves the type again on every read of UserDataType.
 */
using System;
using System.ComponentModel.Design;
using Zalrivel.Sitefinity.MultifactorAuthentication.Data.Interfaces;

namespace Zalrivel.Sitefinity.MultifactorAuthentication.Data
{
    public class ContentTypes : IContentTypes
    {
        private const string UserDataTypeName = "Telerik.Sitefinity.DynamicTypes.Model.ZalrivelMultifactorAuthentication.MfaUser";

        private readonly ITypeResolutionService _types;

        public ContentTypes(ITypeResolutionService types)
        {
            _types = types;
        }

        /// <summary>
        /// ITypeResolutionService.GetType(string) returns null when the name cannot be resolved, so
        /// callers can receive null.
        /// </summary>
        public Type UserDataType => _types.GetType(UserDataTypeName);
    }
}

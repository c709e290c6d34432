/*
 * Implements the designer's ITypeResolutionService by sending every type lookup to Sitefinity's
 * TypeResolutionService.ResolveType, while every assembly member throws NotSupportedException. The
 * two- and three-argument GetType overloads both end in the one-argument form, so any change to
 * how names resolve belongs there.
 */
using System;
using System.ComponentModel.Design;
using System.Reflection;
using Telerik.Sitefinity.Utilities.TypeConverters;

namespace Zalrivel.Sitefinity.MultifactorAuthentication.Data
{
    /// <summary>
    /// Resolves types, dynamic module types among them, through Sitefinity.
    /// </summary>
    public class SitefinityTypeResolutionService : ITypeResolutionService
    {
        public Type GetType(string name)
        {
            return TypeResolutionService.ResolveType(name);
        }

        public Type GetType(string name, bool throwOnError)
        {
            return GetType(name, throwOnError, false);
        }

        public Type GetType(string name, bool throwOnError, bool ignoreCase)
        {
            // A null result from the one-argument lookup becomes a TypeLoadException naming the
            // type when throwOnError is set, and stays null otherwise.
            return GetType(name) ?? (throwOnError ? throw new TypeLoadException(name) : (Type)null);
        }

        // Only types are resolved through Sitefinity.
        public Assembly GetAssembly(AssemblyName name) => throw new NotSupportedException();

        public Assembly GetAssembly(AssemblyName name, bool throwOnError) => throw new NotSupportedException();

        public string GetPathOfAssembly(AssemblyName name) => throw new NotSupportedException();

        public void ReferenceAssembly(AssemblyName name) => throw new NotSupportedException();
    }
}

/*
 * Contract that gives the runtime Type used for stored user data.
 */
using System;

namespace Zalrivel.Sitefinity.MultifactorAuthentication.Data.Interfaces
{
	public interface IContentTypes
	{
		Type UserDataType { get; }
	}
}

using System.Web;
using Telerik.Sitefinity.Frontend;
using WebActivatorEx;
using Zalrivel.MultifactorAuthentication;

[assembly: PreApplicationStartMethod(typeof(ZalrivelMultifactorAuthenticationInstaller), "PreApplicationStart")]
[assembly: PostApplicationStartMethod(typeof(RazorGeneratorMvcStart), "Start")]
[assembly: ControllerContainer]

/*
 * Formats an authorisation type's enum value as a two-digit code.
 */
namespace Albeno.EltaLin { 
  internal class AuthorisationTypeConverter : IAuthorisationTypeConverter { 
	public string Convert(AuthorisationType authorisation) { 
		return string.Format("{0:00}", (int)authorisation); 
	} 
  } 
}

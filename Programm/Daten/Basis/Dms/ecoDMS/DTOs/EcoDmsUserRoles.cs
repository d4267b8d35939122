/*
 * Plain string list for a user's role names, without JSON attributes.
 */
using System.Collections.Generic;


namespace Daten.Basis.Dms.ecoDms.DTOs
{
	public class EcoDmsUserRoles : List<string> { }
}

namespace Shopware_6.Base
{
	/// <summary>
	/// HTTP-Verben der Admin-API; "Post" ist dieselbe Anfrage wie "POST".
	/// </summary>
	public enum HttpRequest
	{
		GET,
		POST,
		PATCH,
		PUT,
		DELETE,
		Post = POST
	}
}

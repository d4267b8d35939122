using System;
using System.Net.Http.Headers;

namespace Shopware_6.OAuth2
{
	/// <summary>
	/// Ein Zugriffstoken der Admin-API mit seinem Ablaufzeitpunkt.
	/// </summary>
	public class TokenStore
	{
		public string Token { get; }

		public DateTime AblaufUtc { get; }

		public AuthenticationHeaderValue AuthHeaderValue { get; }

		/// <summary>
		/// Gilt als abgelaufen 30 Sekunden vor dem eigentlichen Ablauf.
		/// </summary>
		public bool Abgelaufen => DateTime.UtcNow >= AblaufUtc.AddSeconds(-30);

		public TokenStore(string TokenType, string Token, int ExpiresIn)
		{
			this.Token = Token;
			AblaufUtc = DateTime.UtcNow.AddSeconds(ExpiresIn);
			AuthHeaderValue = new AuthenticationHeaderValue(string.IsNullOrEmpty(TokenType) ? "Bearer" : TokenType, Token);
		}
	}
}

/*
 * Binds a JSON reply's snake-case keys to four boolean flags and a pin string on a BaseResponse
 * record.
 */
using Newtonsoft.Json;

namespace Priralin.Core.Api.Data
{
	public record RegisterEmailSMSResponse
		: BaseResponse
	{
		[Newtonsoft.Json.JsonProperty( "epost_on" )]
		public bool EmailOn { get; init; }

		[Newtonsoft.Json.JsonProperty( "mob_on" )]
		public bool MobileOn { get; init; }

		[Newtonsoft.Json.JsonProperty( "epost_off" )]
		public bool EmailOff { get; init; }

		[Newtonsoft.Json.JsonProperty( "mob_off" )]
		public bool MobileOff { get; init; }

		/// <summary>
		/// Null when the reply omits this key.
		/// </summary>
		[Newtonsoft.Json.JsonProperty( "pin" )]
		public string Pin { get; init; }
	}
}

/*
 * Reads JSON consentstatus as a nullable int, null when absent.
 */
using Newtonsoft.Json;

namespace Priralin.Core.Api.Data
{
	public record RegisterPhoneResponse
		: BaseResponse
	{
		[Newtonsoft.Json.JsonProperty( "consentstatus" )]
		public int? ConsentStatus { get; init; }
	}
}

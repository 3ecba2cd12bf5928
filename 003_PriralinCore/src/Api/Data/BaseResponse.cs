using Newtonsoft.Json;

namespace Priralin.Core.Api.Data
{
	/// <summary>
	/// Fields every registration reply carries.
	/// </summary>
	public record BaseResponse
	{
		/// <summary>
		/// The server handled the request.
		/// </summary>
		[JsonProperty( "success" )]
		public bool Success { get; init; }

		/// <summary>
		/// The requested change was made.
		/// </summary>
		[JsonProperty( "result" )]
		public bool Result { get; init; }

		[JsonProperty( "error_message" )]
		public string? ErrorMessage { get; init; }
	}
}

/*
 * Holds an immutable verification outcome built only through three factories: failure, success
 * with phone and code, or success with registration data.
 */
namespace Priralin.Core.Models
{
    public record VerificationResult
    {
        /// <summary>
        /// Private so that every instance comes from a factory; each factory fills either the phone
        /// and code or the registration data, leaving the other empty or null.
        /// </summary>
        private VerificationResult(string phone, string code, RegistrationData? registrationData, bool success)
        {
            Phone = phone;
            Code = code;
            RegistrationData = registrationData;
            Success = success;
        }

        public static VerificationResult Fail()
        {
            return new VerificationResult(string.Empty, string.Empty, null, false);
        }
        public static VerificationResult WithCode(string phone, string code)
        {
            return new VerificationResult(phone, code, null, true);
        }
        public static VerificationResult WithRegistrationData(RegistrationData registrationData)
        {
            return new VerificationResult(string.Empty, string.Empty, registrationData, true);
        }
        public bool Success { get;  }
        public string Phone { get;  }
        public string Code { get;  }
        public RegistrationData? RegistrationData { get; }
    }
}

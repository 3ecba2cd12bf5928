/*
 * Carries a phone number and optional consent, which may be null.
 */
namespace Priralin.Core.Models
{
    public record RegistrationData(
        string Phone, 
        ConsentAgreed? ConsentAgreed
        
        );
}

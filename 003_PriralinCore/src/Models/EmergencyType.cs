namespace Priralin.Core.Models;

/// <summary>
/// The number is sent to the position proxy as two digits ("01".."04").
/// </summary>
public enum EmergencyType
{
    Fire110 = 1,
    Police112 = 2,
    Amk113 = 3,
    EmergencyServices = 4,
}

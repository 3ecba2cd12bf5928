namespace Priralin.Core.Models;

/// <summary>
/// Stored as its number (app v4 kept it as an int), so the values must not change.
/// </summary>
public enum ConsentAgreed
{
    NotSet = 0,
    True = 1,
    False = 2,
    NA = 3,
}

namespace Cytefen.Connect.Controllers.Model;

/// <summary>
/// Unknown is zero, so a default value means the state has not been determined.
/// </summary>
public enum LicenseState
{
    Unknown = 0,
    Valid   = 1,
    Invalid = 2,
    ValidButExpired = 3,
    NearingExpiry = 4,

    // Names the add-in uses for the result of its licence check; the same states as Valid/Invalid.
    ValidLicense = Valid,
    InvalidLicense = Invalid
}

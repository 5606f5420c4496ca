namespace Cytefen.Connect.Controllers.Model;

/// <summary>
/// Unknown is zero, so a default value means the state has not been determined.
/// </summary>
public enum LicenseState
{
    Unknown = 0,
    Valid   = 1,
    Invalid = 2
}

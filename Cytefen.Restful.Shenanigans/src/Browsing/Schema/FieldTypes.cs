/*
 * String constants naming field type kinds; each value comes from nameof, so renaming a member
 * also changes its text.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Schema;

public static class FieldTypes
{
    public const string Lookup = nameof(Lookup);
    public const string LookupMulti = nameof(LookupMulti);
    public const string User = nameof(User);
    public const string UserMulti = nameof(UserMulti);
    public const string DateTime = nameof(DateTime);
    /// <summary>
    /// CytefenLookup is a separate kind from Lookup and LookupMulti.
    /// </summary>
    public const string CytefenLookup = nameof(CytefenLookup);
    public const string Choice = nameof(Choice);
    public const string MultiChoice = nameof(MultiChoice);
    public const string Number = nameof(Number);
    public const string Currency = nameof(Currency);
    public const string Double = nameof(Double);
    public const string Note = nameof(Note);
    public const string Boolean = nameof(Boolean);
    /// <summary>
    /// Url is the one literal value, so its text stays "URL" even if the member is renamed.
    /// </summary>
    public const string Url = "URL";
    public const string Counter = nameof(Counter);
    public const string Text = nameof(Text);
    public const string TaxonomyFieldTypeMulti = nameof(TaxonomyFieldTypeMulti);
    public const string TaxonomyFieldType = nameof(TaxonomyFieldType);
    public const string Computed = nameof(Computed);
    public const string Calculated = nameof(Calculated);
    public const string Guid = nameof(Guid);
    public const string Binary = nameof(Binary);
}

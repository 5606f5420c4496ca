namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// One field of a form (case, company, contact): the form checks required fields by Name, Type
    /// and Value.
    /// </summary>
    public interface IFieldObject
    {
        string Name { get; set; }

        string Value { get; set; }

        bool Required { get; set; }

        string Type { get; set; }
    }
}

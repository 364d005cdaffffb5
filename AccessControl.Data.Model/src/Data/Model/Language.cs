namespace AccessControl.Data.Model;

/// <summary>
/// Code and Name are non-nullable strings, but nothing in this class rejects empty values.
/// </summary>
public class Language
{
    public string Code { get; set; }

    public string Name { get; set; }
}

// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedMember.Global

namespace Jalsavo.DataVault.Entities.Base;

/// <summary>
/// An Interface defining the basic requirements for an Entity to hold a string-based "Identifier".
/// </summary>
public interface IIdentifiable
{
    string Identifier { get; set; }
    int? Version { get; set; }
    string SourceIdentifier { get; set; }
}

/// <summary>
/// An abstract class with the basic properties of an Identifiable class.
/// This allows for usage of these by inheritance instead of by interface.
/// </summary>
public abstract record Identifiable : IIdentifiable
{
    /// <summary>
    /// Non-null only by promise; a freshly created record holds null until Identifier is assigned.
    /// </summary>
    public string Identifier { get; set; } = null!;
    
    public int? Version { get; set; }
    
    public string SourceIdentifier { get; set; } = null!;
}

/*
 * Vault record with a required owner and an optional name; new instances start at Version 1.
 */
using System.Diagnostics.CodeAnalysis;
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Vaults;

public record Vault : Identifiable, IVault
{
    public Vault()
    {
        Version = 1;
    }

    /// <summary>
    /// This lets record copies satisfy the required Owner through this constructor.
    /// </summary>
    [SetsRequiredMembers]
    protected Vault(Vault original) : base(original)
    {
        Owner = original.Owner;
        Name = original.Name;
    }

    public required string Owner { get; set; }

    public string? Name { get; set; }
}

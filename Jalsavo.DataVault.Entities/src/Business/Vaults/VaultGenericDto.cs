/*
 * Same IVault owner and name as Vault, serialized by Newtonsoft under lowercase "owner" and "name"
 * keys; this constructor assigns no Version.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Vaults;

public record VaultGenericDto : IdentifiableGenericDto, IVault
{
    public VaultGenericDto() { }

    /// <summary>
    /// This tells the compiler that this constructor sets the required Owner.
    /// </summary>
    [SetsRequiredMembers]
    protected VaultGenericDto(VaultGenericDto original) : base(original)
    {
        Owner = original.Owner;
        Name = original.Name;
    }

    [JsonProperty("owner")]
    public required string Owner { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }
}

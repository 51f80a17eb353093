/*
 * Holds a measurement's descriptive metadata as a mutable record of nullable properties, layered
 * on the Identifiable base. New instances are stamped with Version 2. Copies made with a with
 * expression go through the protected copy constructor. That constructor carries over every
 * property declared here and leaves base-class state to the base copy constructor.
 */
using Jalsavo.DataVault.Entities.Base;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Meta;

public record MeasurementMeta : Identifiable, IMeasurementMeta
{
    public MeasurementMeta()
    {
        // Assigns the inherited Version, so a fresh instance reports 2 even before any property is
        // set.
        Version = 2;
    }

    protected MeasurementMeta(MeasurementMeta original) : base(original)
    {
        MeasurementIdentifier = original.MeasurementIdentifier;
        ModuleIdentifier = original.ModuleIdentifier;
        MeasurementType = original.MeasurementType;
        Timestamp = original.Timestamp;
        SourceTimestamp = original.SourceTimestamp;
        Index = original.Index;
        Name = original.Name;
        Project = original.Project;
        Batch = original.Batch;
        Customer = original.Customer;
        Comments = original.Comments;
        // Only the array reference is copied, so a copy and its original share one Tags array.
        Tags = original.Tags;
        SearchableText = original.SearchableText;
    }

    public string? MeasurementIdentifier { get; set; }

    public string? ModuleIdentifier { get; set; }

    public MeasurementTypes? MeasurementType { get; set; }

    public DateTimeOffset? Timestamp { get; set; }

    public DateTimeOffset? SourceTimestamp { get; set; }

    public int? Index { get; set; }

    public string? Name { get; set; }

    public string? Project { get; set; }

    public string? Batch { get; set; }

    public string? Customer { get; set; }

    public string? Comments { get; set; }

    public string[]? Tags { get; set; }

    public string? SearchableText { get; set; }
}

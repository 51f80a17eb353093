/*
 * Describes a searchable summary of a measurement, linked by MeasurementIdentifier and
 * ModuleIdentifier, with project, batch, customer, comments, tags and free text. The nullable
 * type, timestamps and Index may be left unset.
 */
using Jalsavo.DataVault.Entities.Base;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Meta;

public interface IMeasurementMeta : IIdentifiable
{
    string MeasurementIdentifier { get; set; }
    string ModuleIdentifier { get; set; }
    
    MeasurementTypes? MeasurementType { get; set; }
    
    DateTimeOffset? Timestamp { get; set; }
    DateTimeOffset? SourceTimestamp { get; set; }
    
    int? Index { get; set; }
    
    string Name { get; set; }
    string Project { get; set; }
    string Batch { get; set; }
    string Customer { get; set; }
    
    string Comments { get; set; }
    string[] Tags { get; set; }
    string SearchableText { get; set; }
}

/*
 * Descriptive metadata for one measurement, serialized with short JSON keys and exposed through
 * IMeasurementMeta. Unlike the init-only file records, every property has a public setter, so an
 * instance can be changed after it is built.
 */
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Meta;

public record MeasurementMetaGenericDto : IdentifiableGenericDto, IMeasurementMeta
{
	/// <summary>
	/// These two identifiers are typed non-nullable but not required, so if the JSON omits them
	/// after deserialization they still hold null.
	/// </summary>
	[JsonProperty("mId")]
	public string MeasurementIdentifier { get; set; }

	[JsonProperty("modId")]
	public string ModuleIdentifier { get; set; }

	[JsonProperty("mType")]
	public MeasurementTypes? MeasurementType { get; set; }

	[JsonProperty("time")]
	public DateTimeOffset? Timestamp { get; set; }

	[JsonProperty("srcTime")]
	public DateTimeOffset? SourceTimestamp { get; set; }

	/// <summary>
	/// Every property from here on is nullable, so a missing key stays null rather than becoming
	/// zero or empty.
	/// </summary>
	[JsonProperty("index")]
	public int? Index { get; set; }

	[JsonProperty("name")]
	public string? Name { get; set; }

	[JsonProperty("proj")]
	public string? Project { get; set; }

	[JsonProperty("bat")]
	public string? Batch { get; set; }

	[JsonProperty("cust")]
	public string? Customer { get; set; }

	[JsonProperty("com")]
	public string? Comments { get; set; }

	/// <summary>
	/// A null array (key absent) can be told apart from an empty one (no tags).
	/// </summary>
	[JsonProperty("tag")]
	public string[]? Tags { get; set; }

	[JsonProperty("search")]
	public string? SearchableText { get; set; }
}

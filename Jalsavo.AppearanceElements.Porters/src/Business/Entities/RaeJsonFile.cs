using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Business.Tuples;

namespace Jalsavo.AppearanceElements.Porters.Business.Entities
{
    /// <summary>
    /// Represents a RAE json file.
    /// </summary>
    public record RaeJsonFile
    {
        /// <summary>
        /// Gets or sets the format of the RAE json file.
        /// </summary>
        [JsonProperty("format")]
        public required string Format { get; set; }
        
        /// <summary>
        /// Gets or sets the version of the RAE json file.
        /// </summary>
        /// <description>
        /// The version must always be 1.
        /// </description>
        /// <example>
        /// 1
        /// </example>
        [JsonProperty("version")]
        public required int Version { get; set; }
        
        /// <summary>
        /// Gets or sets the data of the RAE json file.
        /// </summary>
        [JsonProperty("data")]
        public required IEnumerable<MeasurementComponentMetaTupleGenericDto> Data { get; set; }
        
        /// <summary>
        /// Gets or sets the data container of the RAE json file.
        /// </summary>
        /// <example>
        /// json
        /// </example>
        [JsonProperty("dataContainer")]
        public required string DataContainer { get; set; }
    }
}

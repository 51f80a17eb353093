using PeterO.Cbor;
using System.Text.Json.Serialization;

namespace Jalsavo.AppearanceElements.Porters.Business.Entities
{
    /// <summary>
    /// Represents a RAE binary file.
    /// </summary>
    public record RaeBinaryFile
    {
        /// <summary>
        /// Gets or sets the format of the RAE binary file.
        /// </summary>
        /// <example>
        /// MeasurementComponentTuple[]
        /// </example>
        public required string Format { get; set; }
        
        /// <summary>
        /// Gets or sets the version of the RAE binary file.
        /// </summary>
        /// <description>
        /// The version must always be 1.
        /// </description>
        /// <example>
        /// 1
        /// </example>
        public required int Version { get; set; }

        /// <summary>
        /// Gets or sets the compression type of the RAE binary file.
        /// </summary>
        /// <example>
        /// none
        /// </example>
        /// <example>
        /// gzip
        /// </example>
        public string? Compression {get; set; }
        
        /// <summary>
        /// Gets or sets the encryption algorithm of the RAE binary file.
        /// </summary>
        /// <example>
        /// none
        /// </example>
        public string? EncryptionAlgorithm { get; set; }

        /// <summary>
        /// Gets or sets the hash algorithm of the RAE binary file.
        /// </summary>
        /// <example>
        /// none
        /// </example>
        /// <example>
        /// sha256
        /// </example>
        public string? HashAlgorithm { get; set; }
        
        /// <summary>
        /// Gets or sets the hash of the RAE binary file.
        /// </summary>
        public string? Hash { get; set; }
        
        /// <summary>
        /// Gets or sets the container format of the RAE binary file.
        /// </summary>
        /// <example>
        /// json
        /// </example>
        /// <example>
        /// cbor
        /// </example>
        public required string DataContainer { get; set; }

        /// <summary>
        /// Gets or sets the size of the data in the RAE binary file.
        /// </summary>
        public required int DataSize { get; set; }
        
        /// <summary>
        /// Gets or sets the data of the RAE binary file.
        /// </summary>
        public required byte[] Data { get; set; }
    }
}

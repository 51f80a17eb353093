namespace HeadlessElements.Endpoints.Scan.Satellite
{
    /// <summary>
    /// Represents an active device scan.
    /// </summary>
    public record ActiveDeviceScanV1Dto
    {
        /// <summary>
        /// The identifier of the scan. This value is auto-generated at the start of a scan. Using the same
        /// identifier twice, will result in a failed scan request.
        /// </summary>
        public required string Identifier { get; init; }
        
        /// <summary>
        /// The scan filter used to start this scan.
        /// </summary>
        public required ScanFilterV1Dto ScanFilter { get; init; }
        
        /// <summary>
        /// The status of the scan.
        /// </summary>
        public required string Status { get; init; }

        /// <summary>
        /// The collection of devices that have been discovered during scan.
        /// </summary>
        public string[] FoundDevices { get; init; } = Array.Empty<string>();
    }
}

namespace HeadlessElements.Endpoints.ConnectedDevices.Satellite;

/// <summary>
/// RaeBinary is 0 and RaeJson is 1; new formats go last.
/// </summary>
public enum MeasurementContainerFormats
{
    //It is important not to change or modify the indexes given below 
    //as respective mapping and usage is implemented with below indexes
    RaeBinary,
    RaeJson,
}

/*
 * Single measurement type fixing its class name and version 1; its DTO adds nothing.
 */
namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record SingleMeasurementData : MeasurementData
{
    public override string ClassType => "SingleMeasurement";

    public override int Version => 1;
}

public record SingleMeasurementDataGenericDto : MeasurementDataGenericDto
{

}

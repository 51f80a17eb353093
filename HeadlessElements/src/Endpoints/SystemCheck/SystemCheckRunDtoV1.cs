/*
 * Check run response: an overall pass flag plus the result of each check.
 */
namespace HeadlessElements.Endpoints.SystemCheck;

public record SystemCheckRunDtoV1
{
    public bool Passed { get; init; }
    public IList<SystemCheckResultDtoV1> Runs { get; } = new List<SystemCheckResultDtoV1>();
}

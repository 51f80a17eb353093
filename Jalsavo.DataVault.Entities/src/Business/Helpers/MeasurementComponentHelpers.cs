/*
 * Builds a copy of a measurement component tree with every file and file-reference child removed,
 * recursing into each child it keeps.
 */
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Helpers;
public static class MeasurementComponentHelpers
{
    public static MeasurementComponent CloneWithoutFiles(this MeasurementComponent component)
    {
        // This shallow copy gets a fresh list below, so the original's Components stay untouched.
        MeasurementComponent clone = component with { };

        if (clone.Components != null)
        {
            List<MeasurementComponent> componets = new List<MeasurementComponent>();
            foreach (MeasurementComponent cmp in clone.Components)
            {
                if (cmp.Type != MeasurementTypes.File && cmp.Type != MeasurementTypes.FileReference) componets.Add(cmp.CloneWithoutFiles());
            }

            clone.Components = componets;
        }

        return clone;
    }
}

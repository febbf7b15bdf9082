// Stand-in for ProGrids' SnapUnit: the grid units that the vendored pg_Enum.SnapUnitValue (src/ProGrids) converts.
namespace ProGrids
{
    public enum SnapUnit
    {
        Meter,
        Centimeter,
        Millimeter,
        Inch,
        Foot,
        Yard,
        Parsec
    }
}

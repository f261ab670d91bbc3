/*
 * Names five device kinds as enum constants, valued 0 through 4 in declaration order.
 */
namespace DorsaRen
{
    public enum DeviceType
    {
        AbsoluteWSG31,
        AllstarFMA21,
        FaveroFA07,
        VSM,
        InspirationPoint
    }
}

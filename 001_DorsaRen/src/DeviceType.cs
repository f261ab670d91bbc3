namespace DorsaRen
{
    /// <summary>
    /// Member order sets each numeric value, starting at zero.
    /// </summary>
    public enum DeviceType
    {
        AbsoluteWSG31,
        AllstarFMA21,
        FaveroFA07,
        VSM,
        InspirationPoint
    }
}

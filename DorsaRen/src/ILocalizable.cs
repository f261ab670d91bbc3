namespace DorsaRen
{
    /// <summary>
    /// Marks a form whose texts come from its resources, so it can be shown in each language.
    /// </summary>
    public interface ILocalizable
    {
    }
}

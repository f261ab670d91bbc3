namespace ValneTix.Cyrano
{
  /// <summary>
  /// Some messages change between versions.
  /// Designate which version we are using
  /// </summary>
  public enum CyranoVersion
  {
    /// <summary>
    /// Cyrano10 is zero, so an unset version field means Cyrano10.
    /// </summary>
    Cyrano10,
    Cyrano11,
  }
}

/*
 * Enumerations for priority side, score outcome and machine state values.
 */
namespace ValneTix.Cyrano
{
  public enum CyranoPriority
  {
    /// <summary>
    /// None is the zero default, so an uninitialized priority reads as None.
    /// </summary>
    None,
    Right,
    Left
  };

  public enum CyranoScoreState
  {
    /// <summary>
    /// Undefined is the zero default for any unset score state.
    /// </summary>
    Undefined,
    Victory,
    Defeat,
    Withdrawal,
    Exclusion
  }

  public enum CyranoMachineState
  {
    Fencing,
    Halted,
    OnBreak,
    EndingBout,
    WaitingForNewBout,
    MedicalBreak,
  }
}

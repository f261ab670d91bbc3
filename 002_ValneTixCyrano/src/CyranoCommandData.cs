namespace ValneTix.Cyrano
{
  /// <summary>
  /// None is value zero and the default; reordering members changes their integers.
  /// </summary>
  public enum CyranoPriority
  {
    None,
    Right,
    Left
  };

  public enum CyranoScoreState
  {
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

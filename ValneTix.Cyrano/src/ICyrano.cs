using System.Net;

namespace ValneTix.Cyrano
{
  // Defines all available Cyrano Commands (messages)
  public interface ICyranoMessageHandler
  {
    /// <summary>
    /// Each method gets the sender's address and the incoming message, and returns a CyranoMessage.
    /// </summary>
    CyranoMessage OnCyranoEndBout(IPAddress sender, CyranoMessage inMsg);
    CyranoMessage OnCyranoNextBout(IPAddress sender, CyranoMessage inMsg);
    CyranoMessage OnCyranoPreviousBout(IPAddress sender, CyranoMessage inMsg);
    CyranoMessage OnCyranoReceiveInfo(IPAddress sender, CyranoMessage inMsg);
  };

  /// <summary>
  /// Cyrano Commands; source : Manuel_Reseau_Cyrano_2_0.pdf - 5 CYRANO SPECIFICATIONS, page 17
  /// </summary>
  public enum CyranoCommand
  {
    // Configuration commands
    Hello,

    // Display commands
    Display,

    // Debug
    Acknowledge,
    NotAcknowledge,

    // Extended communication commands
    Next,
    Previous,
    Info,
  };
}

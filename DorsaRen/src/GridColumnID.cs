/*
 * Enumerates grid column identifiers, implicitly numbered from zero starting at Edit.
 */
using System.Windows.Forms;

namespace DorsaRen {
    enum GridColumnID { Edit, Delete, ViewLive, Strip, IPAddress, EventUse, Status, WarnError, Swapped, Disabled, Swap, FTLive, Port, Note };
}

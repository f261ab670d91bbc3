using System.Windows.Forms;

namespace DorsaRen {
    /// <summary>
    /// Member order fixes each column's integer index, so reordering shifts every grid column
    /// lookup.
    /// </summary>
    enum GridColumnID { Edit, Delete, ViewLive, Strip, IPAddress, EventUse, Status, WarnError, Swapped, Disabled, Swap, FTLive, Port, Note };
}

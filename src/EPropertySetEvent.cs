/*
 * Flags enum of set-change events; Modify's value 3 equals Remove | Add.
 */
using System;

namespace RENVOTIX
{
    [Flags]
    public enum EPropertySetEvent
    {
        Remove = 1,
        Add = 2,
        Modify = 3,
        Clear = 4,
    }
}

/*
 * Reasons passed to status-update callbacks; each value is a single bit so they can be combined,
 * and the later names are aliases that share earlier bits.
 */
using System;

namespace uarm.Gate
{
    [Flags]
    public enum UpdateStatusReasons
    {
        None    = 0x00,
        Pause   = 0x01,
        Error   = 0x02,
        Display = 0x04,
        Enter   = 0x08,
        Leave   = 0x10,
        Stop    = 0x20,
        Step    = 0x40,
        GateRun = 0x80,
        /// <summary>
        /// Aliases add no bits, so a receiver cannot tell ItemWaiting from Enter.
        /// </summary>
        ItemWaiting = Enter, ItemRecieved = Leave, GateStopped = Stop, UpdateTime = Step,
        INIT = GateRun, StatusBarGfx = GateRun
    }

    public delegate void updateStatus(
        UpdateStatusReasons reason,
        string filename = null
    );

    public delegate void GateComponentCtrlUpdateStatus(UpdateStatusReasons reason);

}

/*
 * Event data carrying the CommandKind that was executed; it is fixed at construction and exposed
 * only through a read-only property.
 */
using System;

namespace HBUI.Commands
{
    public class ExecutedCommandEventArgs : EventArgs
    {
        public ExecutedCommandEventArgs(CommandKind command)
        {
            _Kind = command;
        }

        //read-only:
        public CommandKind Command { get { return _Kind; } }

        //member:
        private readonly CommandKind _Kind;

    }
}

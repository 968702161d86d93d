/*
 * Names five UI commands, numbered from Cancel as 0 to AutoFill as 4.
 */
namespace HBUI.Commands
{
    public enum CommandKind : int
    {
        Cancel,
        ShipAddr,
        Attach,
        Help,
        AutoFill
    }
}

// Stand-in for QuickBooks' native bridge FEATURESBRIDGE: keeps the commands and tracked events that
// it receives in memory and raises CommandReceived for each command.
using System;
using System.Collections.Generic;

public static class FEATURESBRIDGE
{
    /// <summary>Setting: the user is QuickBooks' administrator.</summary>
    public static bool UserHasPermission = true;

    public static readonly List<string> Commands = new List<string>();

    public static event Action<string> CommandReceived;

    public static int StartWorksExecuteQBCommand(string cmd)
    {
        lock (Commands)
        {
            Commands.Add(cmd);
        }
        Action<string> handler = CommandReceived;
        if (handler != null)
        {
            handler(cmd);
        }
        return cmd != null && cmd.StartsWith("qbw:") ? 0 : 1;
    }

    public static bool IsUserHasPermission()
    {
        return UserHasPermission;
    }
}

// Stand-in for QuickBooks' native bridge FEATURESBRIDGE: keeps the commands and tracked events that
// it receives in memory and raises CommandReceived for each command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public static class FEATURESBRIDGE
{
    /// <summary>Setting: the user is QuickBooks' administrator.</summary>
    public static bool UserHasPermission = true;

    /// <summary>Setting: the open company file is a sample company.</summary>
    public static bool SampleCoFile = false;

    public static readonly List<string> Commands = new List<string>();

    public static readonly List<ulong> TrackedEvents = new List<ulong>();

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

    // The licence stays in force: this stand-in never reports an activated product.
    public static bool IsProductActive()
    {
        return false;
    }

    public static bool IsTrial()
    {
        return false;
    }

    public static bool IsSampleCoFile()
    {
        return SampleCoFile;
    }

    public static void TrackQBHomeBaseEvents(ulong code)
    {
        lock (TrackedEvents)
        {
            TrackedEvents.Add(code);
        }
    }

    /// <summary>
    /// Nine digits become 12-3456789 for the EIN field and 123-45-6789 for the SSN field;
    /// other input comes back as it is.
    /// </summary>
    public static void FormatSSNorEIN(string fieldName, string value, ref IntPtr result)
    {
        string formatted = value ?? string.Empty;
        if (formatted.Length == 9 && formatted.All(char.IsDigit))
        {
            if (fieldName == "EINField")
            {
                formatted = formatted.Insert(2, "-");
            }
            else if (fieldName == "SSNField")
            {
                formatted = formatted.Insert(5, "-").Insert(3, "-");
            }
        }
        result = Marshal.StringToHGlobalAnsi(formatted);
    }

    public static void DeleteString(IntPtr value)
    {
        Marshal.FreeHGlobal(value);
    }
}

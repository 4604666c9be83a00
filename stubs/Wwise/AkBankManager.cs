// Stand-in for the Wwise integration's bank manager: counts bank loads per name and prints each load and unload.
using System.Collections.Generic;

public static class AkBankManager
{
    private static readonly Dictionary<string, int> s_Banks = new Dictionary<string, int>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Register()
    {
        UnityEngine.Host.Resetting += s_Banks.Clear;
    }

    /// <summary>
    /// The two decode flags are ignored and no bank is read; only the count for that name rises.
    /// </summary>
    public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank)
    {
        int count;
        s_Banks.TryGetValue(name, out count);
        s_Banks[name] = count + 1;
        System.Console.Out.WriteLine("[Wwise] LoadBank " + name);
    }

    public static void UnloadBank(string name)
    {
        int count;
        if (s_Banks.TryGetValue(name, out count))
        {
            if (count > 1)
            {
                s_Banks[name] = count - 1;
            }
            else
            {
                s_Banks.Remove(name);
            }
        }
        System.Console.Out.WriteLine("[Wwise] UnloadBank " + name);
    }
}

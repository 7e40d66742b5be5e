using System;
using System.Runtime.InteropServices;

public class BufferQueDll
{
    [DllImport("BufferQue.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetCheckStatus")]
    private static extern void NativeSetCheckStatus(bool status);

    /// <summary>
    /// Switches the native check of the smart preset values on or off (nothing when the library is missing)
    /// </summary>
    public static void SetCheckStatus(bool status)
    {
        try
        {
            NativeSetCheckStatus(status);
        }
        catch (DllNotFoundException)
        {
        }
        catch (EntryPointNotFoundException)
        {
        }
    }
}

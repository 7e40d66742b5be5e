/*
 * Binds two cdecl exports of the native SmartParse.dll through P/Invoke, using the default
 * marshaling for the bool and char types.
 */
using System.Runtime.InteropServices;

public class SmartParseDll
{
    [DllImport("SmartParse.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GenSmartInfo")]
    public static extern bool GenSmartInfo();
    [DllImport("SmartParse.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVideoInfo")]
    public static extern double GetVideoInfo(char type);
}

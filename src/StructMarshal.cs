/*
 * Converts between a structure and its marshaled byte layout by going through a temporary
 * unmanaged buffer of Marshal.SizeOf bytes. The finally blocks free that buffer even when
 * marshaling throws.
 */
using System;
using System.Runtime.InteropServices;

public static class StructMarshal
{
    /// <summary>
    /// Struct to Binary
    /// </summary>
    public static byte[] StructureToBytes(object structure) 
    {
        var structSize = Marshal.SizeOf(structure);
        var structPtr = Marshal.AllocHGlobal(structSize);
        byte[] result;
        try
        {
            // fDeleteOld is false because the new buffer holds no earlier structure whose memory
            // would need releasing.
            Marshal.StructureToPtr(structure, structPtr, false);
            var bytes = new byte[structSize];
            Marshal.Copy(structPtr, bytes, 0, structSize);
            result = bytes;
        }
        finally
        {
            Marshal.FreeHGlobal(structPtr);
        }
        return result;
    }

    /// <summary>
    /// Binary to Struct
    /// </summary>
    public static object BytesToStructure(byte[] bytes, Type type) 
    {
        var structSize = Marshal.SizeOf(type);
        var structPtr = Marshal.AllocHGlobal(structSize);
        object result;
        try
        {
            // Copies exactly the marshaled size from the start of bytes, so the array must hold at
            // least that many bytes or Marshal.Copy throws.
            Marshal.Copy(bytes, 0, structPtr, structSize);
            result = Marshal.PtrToStructure(structPtr, type);
        }
        finally
        {
            Marshal.FreeHGlobal(structPtr);
        }
        return result;
    }
}

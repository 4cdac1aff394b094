using System;
using System.Runtime.InteropServices;

/// <summary>
/// A stroke point quantised to one byte per axis (see Float3ToUShortJob). The struct is copied
/// byte for byte into the paint data, so its layout, two bytes x then y, is the wire format.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CompressedCoordinate
{
    public byte x;
    public byte y;
}
